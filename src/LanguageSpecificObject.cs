/*
 * Hides its object at Start unless the localization manager's language equals the configured code.
 */
using DTools;
using UnityEngine;

public class LanguageSpecificObject : MonoBehaviour {
    public string thisLanguageCode;

    private void Start() {
        if (DLocalizationManager.Instance.language != thisLanguageCode) {
            gameObject.SetActive(false);
        }
    }
}
