namespace GALMEZA.Plugins.Advertise.Appodeal
{
    /// <summary>
    /// The ad types an AdvertiseCaller may request; the values are the Appodeal flags.
    /// </summary>
    public enum AdvertiseTypes
    {
        INTERSTITIAL = AppodealAds.Unity.Api.Appodeal.INTERSTITIAL,
        NON_SKIPPABLE_VIDEO = AppodealAds.Unity.Api.Appodeal.NON_SKIPPABLE_VIDEO,
        REWARDED_VIDEO = AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO,
    }

    /// <summary>
    /// The reward of a rewarded video, in AdvertiseCaller.RewardsList order.
    /// </summary>
    public enum RewardTypes
    {
        None,
        Soft,
        Pet,
    }
}
