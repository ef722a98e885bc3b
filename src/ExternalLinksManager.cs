/*
 * Opens the three configured addresses with Application.OpenURL; Awake stores the latest instance
 * in Instance so other code can reach it statically.
 */
using UnityEngine;

public class ExternalLinksManager : MonoBehaviour
{
    public static ExternalLinksManager Instance { get; private set; }

    public string instagramUrl;
    public string privacyPolicyUrl;
    public string moreGamesUrl;

    private void Awake() => Instance = this;

    public void ToInstagram() => Application.OpenURL(instagramUrl);

    public void ToPrivacyPolicy() => Application.OpenURL(privacyPolicyUrl);

    public void ToMoreGames() => Application.OpenURL(moreGamesUrl);
}
