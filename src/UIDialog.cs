/*
 * A Yes/No dialog. Define wires each option's action to every button of the same type and adds any
 * No action to OnEscape. Call Define before showing, because the popup hands OnEscape to its
 * escape handler when the show begins.
 */
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDialog : UIPopup
{
    public Text mainText;
    public Button[] buttons;

    #region DEFINE
    public void Define(string message, params Option[] options)
    {
        if (mainText != null)
            mainText.text = message;

        Define(options);
    }
    public void Define(params Option[] options)
    {
        // Each button is reset to only its click sound, so actions from earlier Define calls don't
        // linger.
        foreach (var button in buttons)
        {
            button.UIButton.onClick.RemoveAllListeners();
            
            if(button.clickSound != null)
                button.UIButton.onClick.AddListener(button.clickSound.Execute);

            OnEscape = null;
        }

        foreach (Option option in options)
        {
            foreach (Button button in buttons)
            {
                if (button.type == option.type)
                    button.UIButton.onClick.AddListener(() => option.action());
            }

            // If clicked "No"
            if (option.type == OptionType.No)
                OnEscape += option.action;
        }
    }
    #endregion

    #region AUX

    [Serializable]
    public class Button
    {
        public OptionType type;
        public UnityEngine.UI.Button UIButton;
        public AudioComponent clickSound;
    }

    [Serializable]
    public enum OptionType
    {
        Yes, No
    }

    /// <summary>
    /// UIDialog options
    /// </summary>
    public struct Option
    {
        public OptionType type;
        public Action action;
    }
    #endregion
}
