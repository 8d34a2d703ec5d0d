/*
 * Turns the static AdSdk calls into instance methods, so scene scripts holding a ClickObject reach
 * the ads through it. type and ChannelName are static, so one setting covers every ClickObject.
 * IsVideo also stores its answer in hasaVedio, and RouletteStart shifts to the roulette state only
 * from the video's reward callback.
 */
using UnityEngine;

// The bridge to the Android channels' ad SDK.
public class ClickObject : MonoBehaviour
{
    public enum Type { Normal, AppNavi /*アプリなび*/ }

    public enum AndroidChannelName { Other, Oppo, XiaoMi }

    public static Type type = Type.Normal;
    public static AndroidChannelName ChannelName = AndroidChannelName.Other;
    public static bool hasaVedio;

    public bool IsVideo() => hasaVedio = AdSdk.IsVideoReady();
    public bool GetNativeCanShow() => AdSdk.IsNativeReady();
    public void ShowBanner() => AdSdk.ShowBanner();
    public void HideBanner() => AdSdk.HideBanner();
    public void ShowNativeAd() => AdSdk.ShowNative();
    public void HideNativeAd() => AdSdk.HideNative();
    public void ClickNativeAd() => AdSdk.ClickNative();
    public void OnIntersClick() => AdSdk.ShowInterstitial();

    // The rewarded video, then the roulette.
    public void RouletteStart() => AdSdk.ShowVideo(() => SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.RouletteUI));
}
