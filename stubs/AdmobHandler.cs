// Stand-in for the ad networks (interstitials and rewarded videos). Each ad "shows" at once and is
// logged. With the environment variable ADMOB_NO_VIDEO set, no rewarded video is available.
using System;
using UnityEngine;

public class AdmobHandler
{
    static readonly AdmobHandler instance = new AdmobHandler();

    public static AdmobHandler GetInstance()
    {
        return instance;
    }

    public bool ChooseInterstitialToShow()
    {
        Debug.Log("Interstitial shown");
        return true;
    }

    /// <summary>The video plays to its end and is rewarded: onReward(type, amount).</summary>
    public bool ChooseRewardAdsToShow(Action<string, double> onReward)
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ADMOB_NO_VIDEO")))
        {
            return false;
        }
        Debug.Log("Rewarded video shown");
        onReward("coin", 1);
        return true;
    }
}
