// Stand-ins for the ad and store services (RewardedAds, InAppController, InAppSceneAgent, RateApp): no ad
// network or store is reached. Nothing is ever bought here; only a test's own call sets a purchase.
using System;
using UnityEngine;

public class RewardedAds {
    public static RewardedAds Instance { get; } = new RewardedAds();

    public enum AdsCase { ShopUnlock }

    /// <summary>The ad counts as watched to the end, so onReward runs.</summary>
    public void DirectCall(AdsCase adsCase, Action onFail, Action onReward, bool showLoading) {
        Debug.Log("Rewarded ad watched: " + adsCase);
        onReward?.Invoke();
    }
}

public class InAppController {
    public static InAppController Instance { get; } = new InAppController();

    public bool IsPurchasedVipSub { get; internal set; }
    public bool IsPurchasedPremiumInapp { get; internal set; }
}

public class InAppSceneAgent {
    public static InAppSceneAgent Instance { get; } = new InAppSceneAgent();

    public void CancelVipSub() => Application.OpenURL("https://play.google.com/store/account/subscriptions");
}

public class RateApp {
    public static RateApp Instance { get; } = new RateApp();

    public void RateStars(int stars) => Application.OpenURL("market://details");
}
