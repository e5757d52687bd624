// Plain stand-in for the AdMob adapter: no banners, a loading ad is only logged and counted, a video ad is never available.
using UnityEngine;

public class AdMobMyAndroidAdapter
{
	static readonly AdMobMyAndroidAdapter instance = new AdMobMyAndroidAdapter();
	public static AdMobMyAndroidAdapter Instance() { return instance; }

	public float timeOutInSeconds = 0;
	public void destroyBanner() { }
	public void DisplayLoadingAd(GUIText text) { Debug.Log("AdMob: loading ad"); }
	public bool IsVideoAvailable() { return false; }
	public void CheckVideoAvailable() { }
	public void PlayVideoAd() { }
}
