using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelConfig", menuName = "Scriptables/Level Config")]
public class LevelConfig : ScriptableObject {
    public AudioMetaConfig audio;
    public AnimationCurve tempoCurve;
    public PlatformTileConfig platformTiles;
    public List<ObstacleConfig> obstacleConfigs;
    public CoinsConfig coinsConfig;
    public bool needAutoJumpSlow;

    [Serializable]
    public class CoinsConfig {
        public int minAmount;
        public int maxAmount;
        public float percentOnPlatforms;

        /// <summary>
        /// Both bounds included.
        /// </summary>
        public int RandomAmount => UnityEngine.Random.Range(minAmount, maxAmount + 1);
    }

    [Serializable]
    public class ObstacleConfig {
        public GameObject[] prefabs;
        /// <summary>
        /// Chance to spawn over the level's progress, from 0 to 1.
        /// </summary>
        public AnimationCurve spawnChance;
        /// <summary>
        /// Gaps skipped after a spawn.
        /// </summary>
        public int cooldown;

        private int cooldownLeft;

        public float SpawnP { get; private set; }

        public bool IsOnCooldown => cooldownLeft > 0;

        public GameObject RandomPrefab => prefabs[UnityEngine.Random.Range(0, prefabs.Length)];

        public void EvaluateSpawnP(float x) {
            SpawnP = IsOnCooldown ? 0 : spawnChance.Evaluate(x);
        }

        /// <summary>
        /// Starts the cooldown after a spawn; counts it down otherwise.
        /// </summary>
        public void Tick() {
            cooldownLeft = IsOnCooldown ? cooldownLeft - 1 : cooldown;
        }
    }
}
