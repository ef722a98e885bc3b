/*
 * A mute toggle for sound effects or music. Clicking applies the chosen interaction rule to the
 * matching AudioManager mute flag, then reads the flag back to redraw the button. The button shows
 * its "on" look while that channel is not muted, and enabling the object resyncs it so it matches
 * flags changed elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AudioSettingsButton : MonoBehaviour
{
    public AudioComponent.AudioType audioType;

    public Interaction InteractionType;

    public Image targetImage;
    public Sprite spriteOff;
    public Sprite spriteOn;

    public Color colorOff = Color.white;
    public Color colorOn = Color.white;

    public GameObject labelOff;
    public GameObject labelOn;

    bool m_status = false;
    bool Status
    {
        get => m_status;
        // Each visual part is optional. Sprites change only when both are assigned; otherwise only
        // the colour and labels change.
        set
        {
            if (targetImage)
            {
                targetImage.color = value ? colorOn : colorOff;

                if (spriteOn && spriteOff)
                    targetImage.sprite = value ? spriteOn : spriteOff;
            }

            if (labelOn)
                labelOn.SetActive(value);

            if (labelOff)
                labelOff.SetActive(!value);

            m_status = value;
        }
    }

    void SyncView()
    {
        // Audio types other than SFX and Music leave the view as it was.
        switch (audioType)
        {
            case AudioComponent.AudioType.SFX:
                Status = !AudioManager.Instance.MuteSounds;
                break;

            case AudioComponent.AudioType.Music:
                Status = !AudioManager.Instance.MuteMusic;
                break;
        }
    }

    /// <summary>
    /// Maps the current mute flag to the new one: Switch inverts it, Only_Off always mutes, Only_On
    /// always unmutes. For example, with MuteMusic false, Switch gives true, so the view shows the
    /// off state.
    /// </summary>
    static readonly Dictionary<Interaction, Func<bool, bool>> InteractionRules = new Dictionary<Interaction, Func<bool, bool>>()
    {
        { Interaction.Switch, value => !value },
        { Interaction.Only_Off, value => true },
        { Interaction.Only_On, value => false }
    };

    [Serializable]
    public enum Interaction
    {
        Switch, Only_Off, Only_On
    }

    private void OnEnable() => SyncView();

    public void OnClick()
    {
        var rule = InteractionRules[InteractionType];

        switch (audioType)
        {
            case AudioComponent.AudioType.SFX:
                AudioManager.Instance.MuteSounds = rule(AudioManager.Instance.MuteSounds);
                break;

            case AudioComponent.AudioType.Music:
                AudioManager.Instance.MuteMusic = rule(AudioManager.Instance.MuteMusic);
                break;
        }

        SyncView();
    }
}
