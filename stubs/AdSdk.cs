// Stand-in for the ad SDK of the Android channels, which the game reaches through ClickObject.
// It shows nothing: it logs each call and keeps what would be showing. A rewarded video is ready
// and granted at once; a native ad is not ready; a test may say otherwise.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdSdk
{
    public static bool VideoReady = true, NativeReady, BannerShowing, NativeShowing;
    public static readonly List<string> Calls = new List<string>();

    private static bool Log(string call, bool result)
    {
        Calls.Add(call);
        Debug.Log("[ad] " + call);
        return result;
    }

    public static bool IsVideoReady() => Log("video ready: " + VideoReady, VideoReady);
    public static bool IsNativeReady() => Log("native ready: " + NativeReady, NativeReady);
    public static void ShowVideo(Action onRewarded) { Log("video shown", true); onRewarded(); }
    public static void ShowBanner() => Log("banner shown", BannerShowing = true);
    public static void HideBanner() => Log("banner hidden", BannerShowing = false);
    public static void ShowNative() => Log("native shown", NativeShowing = true);
    public static void HideNative() => Log("native hidden", NativeShowing = false);
    public static void ClickNative() => Log("native clicked", true);
    public static void ShowInterstitial() => Log("interstitial shown", true);
}
