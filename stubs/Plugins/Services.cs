// Stand-ins for the ad, store, analytics and notification services, not the real SDKs: no ad is
// ever ready and none is shown, the store answers unpaid and grants nothing, and each call is logged.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAdsManager
{
    public static GoogleAdsManager instance = new GoogleAdsManager();

    public bool bannerShown, bannerDestroyed;

    // A destroyed banner stays gone.
    public void SetShowBanner(bool show)
    {
        bannerShown = show && !bannerDestroyed;
        Debug.Log("Ads: banner shown " + bannerShown);
    }

    public void DestroyBanner()
    {
        bannerShown = false;
        bannerDestroyed = true;
        Debug.Log("Ads: banner destroyed");
    }
}

public class UnityAdsServices
{
    public static UnityAdsServices instance = new UnityAdsServices();

    public bool CheckLivesRewardedAdAvailable() => false;

    public bool CheckCoinsRewardedAdAvailable() => false;

    public void ShowLivesRewardedAd() => Debug.Log("Ads: no rewarded ad was shown, no lives granted");

    public void ShowCoinsRewardedAd() => Debug.Log("Ads: no rewarded ad was shown, no notes granted");
}

public class InappManager
{
    public static InappManager instance = new InappManager();

    public void PurchaseItem(int index) => Debug.Log("Store: item " + index + " not paid, nothing granted");
}

public static class GoogleAnalytics
{
    public static class Client
    {
        public static void SendEventHit(string category, string action, string label) =>
            Debug.Log("Analytics: " + category + " / " + action + " / " + label);
    }
}

public class UM_NotificationController
{
    public static UM_NotificationController Instance = new UM_NotificationController();

    public readonly List<string> pending = new List<string>();

    public void ScheduleLocalNotification(string title, string message, int seconds)
    {
        pending.Add("in " + seconds + " s: " + title + ": " + message);
        Debug.Log("Notification scheduled " + pending[pending.Count - 1]);
    }

    public void CancelAllLocalNotifications()
    {
        pending.Clear();
        Debug.Log("Notifications cancelled");
    }
}
