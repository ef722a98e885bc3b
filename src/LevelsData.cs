/*
 * Loads the level list asset from Resources on first use and keeps the selected level index and
 * each level's status in PlayerPrefs, caching both after the first read.
 */
using System;
using UnityEngine;

public class LevelsData : ScriptableObject {
    private static LevelsData m_instance;

    public LevelInfo[] levels;

    private static int? m_currentIndex;

    private static LevelsData Instance {
        get {
            if (m_instance == null) {
                m_instance = Resources.Load<LevelsData>("Data/LevelsData");
            }
            return m_instance;
        }
    }

    public static int CurrentIndex {
        get {
            if (!m_currentIndex.HasValue) {
                m_currentIndex = PlayerPrefs.GetInt("Current_Level", 0);
            }
            return m_currentIndex.Value;
        }
        set {
            int levelsAmount = Instance.levels.Length;
            // Out-of-range values wrap: anything below 0 becomes the last level, anything past the
            // end becomes level 0, and the result is saved.
            if (value < 0) {
                m_currentIndex = levelsAmount - 1;
            } else if (value >= levelsAmount) {
                m_currentIndex = 0;
            } else {
                m_currentIndex = value;
            }
            PlayerPrefs.SetInt("Current_Level", m_currentIndex.Value);
        }
    }

    public static LevelInfo Current => Instance.levels[CurrentIndex];
    public static LevelConfig CurrentConfig => Current.config;

    public static void SetVipAvailable(bool flag) {
        foreach (LevelInfo level in Instance.levels) {
            if (level.defaultStatus == Status.VIP) {
                // When enabled, VIP levels become Unlocked unless they are already Complete; when
                // disabled, all of them go back to VIP, completed or not.
                level.ActualStatus = flag ? (level.ActualStatus == Status.Complete ? Status.Complete : Status.Unlocked) : Status.VIP;
            }
        }
    }

    public static void UnlockAll() {
        foreach (LevelInfo level in Instance.levels) {
            // Complete levels stay Complete; every other status becomes Unlocked.
            level.ActualStatus = level.ActualStatus == Status.Complete ? Status.Complete : Status.Unlocked;
        }
    }

    [Serializable]
    public class LevelInfo {
        public string name;
        public Difficulty difficulty;

        public LevelConfig config;
        public Status defaultStatus;

        public int unlockPrice;

        private Status? m_status;

        public Status ActualStatus {
            get {
                if (m_status == null) {
                    // The key is built from the level name, so levels that share a name share a
                    // saved status. The status is stored as its integer value, so reordering
                    // Status changes what saved data means.
                    m_status = (Status) PlayerPrefs.GetInt("Level_Status_" + name, (int) defaultStatus);
                }

                return m_status.Value;
            }
            set {
                m_status = value;
                PlayerPrefs.SetInt("Level_Status_" + name, (int) m_status);
            }
        }
    }

    [Serializable]
    public enum Difficulty {
        BEGINNER,
        NONPRO,
        PROFESSIONAL,
        DIVINITY
    }

    [Serializable]
    public enum Status {
        Unlocked,
        Locked,
        AdsLocked,
        Complete,
        VIP
    }
}
