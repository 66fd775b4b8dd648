/*
 * Checks the ad flow and two small helpers on the empty scene that SceneTest builds. For the ads,
 * NewGame creates the game object, each Player.Frame advances play so that load, fail and close
 * events can arrive, and Printed counts the console lines those events write. The remaining tests
 * check that ComboAnimator hides its own object when its animation completes, and that
 * GzUtil.addImageSuffix adds _hd only after the resolution is raised.
 */
using GoogleMobileAds.Api;
using GzData;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
    // The game's GameObject: GameController beside AdMobController, whose Start sets the ads going.
    static AdMobController NewGame()
    {
        GameObject game = new GameObject("Game");
        game.AddComponent<GameController>();
        return game.AddComponent<AdMobController>();
    }

    [Fact]
    public void AdsLoadAtTheStartAndAShownInterstitialClosesAndReloads()
    {
        AdMobController ads = NewGame();
        // After one frame the first load has not completed, so asking for the interstitial only
        // prints that it is not ready.
        Player.Frame();
        ads.ShowInterstitial();
        Assert.Equal(1, Printed("Interstitial is not ready yet."));

        Player.Frame();
        Assert.Equal(1, Printed("[ads] banner 320x50 shown at Bottom"));
        Assert.Equal(1, Printed("HandleInterstitialLoaded event received."));
        Assert.Equal(new Vector2(320f, 50f), ads.getBannerSize());
        ads.hideBanner();
        Assert.Equal(1, Printed("[ads] banner hidden"));

        // With sound off, audio is expected to stay paused after the interstitial closes; the
        // final steps check that it is unpaused when sound is on.
        GzCommon.isSound = false;
        ads.ShowInterstitial();
        Assert.Equal(1, Printed("[ads] interstitial shown"));
        Player.Frame();
        Assert.Equal(1, Printed("HandleInterstitialClosed event received"));
        Assert.True(AudioListener.pause);

        // Closing the interstitial requests another one, and its loaded event arrives on the
        // following frame, making two.
        Player.Frame();
        Assert.Equal(2, Printed("HandleInterstitialLoaded event received."));
        GzCommon.isSound = true;
        ads.ShowInterstitial();
        // One frame for the close and one for the reload, which gives the third loaded event.
        Frames(2);
        Assert.False(AudioListener.pause);
        Assert.Equal(3, Printed("HandleInterstitialLoaded event received."));
    }

    [Fact]
    public void AFailedInterstitialLoadAsksAgain()
    {
        AdNetwork.NoFill = true;
        NewGame();
        // The first frame only sends the request, and each failure asks again, so three frames
        // give exactly two failures.
        Frames(3);
        Assert.Equal(2, Printed("HandleInterstitialFailedToLoad event received with message: No fill"));
        AdNetwork.NoFill = false;
        // Once fill is back, one more frame answers the pending request with a load.
        Player.Frame();
        Assert.Equal(1, Printed("HandleInterstitialLoaded event received."));
    }

    [Fact]
    public void ComboAnimationEndHidesTheComboObject()
    {
        GameObject combo = new GameObject("Combo");
        combo.AddComponent<ComboAnimator>().onCompleteComboAnimation();
        Assert.False(combo.activeInHierarchy);
    }

    [Fact]
    public void ImageSuffixIsHdOnlyAboveTheDesignSize()
    {
        Assert.Equal("cards/01", GzUtil.addImageSuffix("cards/01"));
        // At the default resolution there is no suffix, and 1080 x 1920 is large enough to get
        // _hd.
        Screen.SetResolution(1080, 1920, false);
        Assert.Equal("cards/01_hd", GzUtil.addImageSuffix("cards/01"));
    }
}
