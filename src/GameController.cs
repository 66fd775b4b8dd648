using UnityEngine;
using GzData;

/// <summary>
/// The game's controller, on the same GameObject as AdMobController: sets the ads going at the
/// start, and brings the sound back as the Sound option says once an interstitial is gone.
/// </summary>
public class GameController : MonoBehaviour
{
    void Start()
    {
        GetComponent<AdMobController>().initBanner();
    }

    public void onDismissAdsView()
    {
        AudioListener.pause = !GzCommon.isSound;
    }
}
