/*
 * Runs a loading screen that shows a random localized hint and flickers a row of neon parts while
 * the current level's audio clip loads. CustomReactions resets the state before showing and starts
 * the timer after showing. Update then advances the timer and reshuffles one value per part in
 * loaders, and LateUpdate lights each part whose value is above 0.5. Once more than three seconds
 * of unscaled time have passed and the clip is no longer loading, it marks gameplay ready and
 * opens the gameplay screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DTools;

public class LevelLoadingUI : UIScreen
{
    public LayoutElement bannerZone;
    public Text hintText;
    public string[] hintMessages;
    public GameObject[] neonParts;

    private AudioClip levelClip;

    private bool isLoading;
    private float loadingTimer;
    private const float MIN_LOADING_TIME = 3f;

    private float[] loaders;

    protected override void CustomReactions(ShowHideEvent @event)
    {
        base.CustomReactions(@event);

        switch (@event)
        {
            case ShowHideEvent.BeforeShow:
                // Keeps Update idle until AfterShow has picked the clip and reset the timer.
                isLoading = false;

                // Also allocates loaders on first use; zeros make Update choose a fresh random
                // start for each part.
                SetAllLoaders(0f);

                hintText.text = DLocalizationManager.Instance.GetLocalText(
                    hintMessages[Random.Range(0, hintMessages.Length)]);

                break;
            case ShowHideEvent.AfterShow:
                levelClip = LevelsData.CurrentConfig.audio.clip;
                // Starts loading the clip so Update can poll its loadState.
                levelClip.LoadAudioData();

                isLoading = true;
                loadingTimer = 0f;

                break;
            case ShowHideEvent.BeforeHide:
                isLoading = false;

                // Values of 1 are above the 0.5 threshold, so every part is lit while the screen
                // hides.
                SetAllLoaders(1f);
                break;
        }
    }

    protected override void FitBannerByUnits(float height)
    {
        bannerZone.minHeight = height;
    }

    private void SetAllLoaders(float value)
    {
        // Allocated once, sized to neonParts; LateUpdate does nothing until this has run.
        if (loaders == null)
            loaders = new float[neonParts.Length];

        for (int i = 0; i < loaders.Length; i++)
            loaders[i] = value;
    }

    private void Update()
    {
        if (isLoading)
        {
            loadingTimer += Time.unscaledDeltaTime;

            if (loadingTimer > MIN_LOADING_TIME && levelClip.loadState != AudioDataLoadState.Loading)
            {
                MainGameplayController.Instance.ReadyToStart = true;
                UIController.Instance.Show(UIController.ScreenType.Gameplay);
            }

            // Grows with time: 0.75 at 0 s, 2.25 at 1.5 s, 3.75 at 3 s, so more parts pass the 0.5
            // threshold as loading goes on.
            var mul = (0.75f + 3f * (loadingTimer / MIN_LOADING_TIME));

            // set base values
            var total = 0f;
            for (int i = 0; i < loaders.Length; i++)
            {
                var r = loaders[i];
                // A zero gets a random start in [0.001, 1]; any other value is scaled by a random
                // factor between 0.5 and 2.
                loaders[i] = r == 0f ? Random.Range(0.001f, 1f) : r * Random.Range(0.5f, 2f);
                total += loaders[i];
            }

            // set fixed values
            for (int i = 0; i < loaders.Length; i++)
            {
                var r = loaders[i];
                // Each value becomes its share of the total, scaled by mul and clamped to 0..1.
                // With four equal shares of 0.25 and mul 2.25, each becomes 0.5625 and lights. At
                // mul 0.75, a part needs more than two thirds of the total to light.
                loaders[i] = Mathf.Clamp01(mul * (r / total));
            }
        }
    }

    private void LateUpdate()
    {
        if (loaders != null)
        {
            for (int i = 0; i < neonParts.Length; i++)
            {
                neonParts[i].SetActive(loaders[i] > .5f);
            }
        }
    }
}
