// Stand-in for the ad network's banner view and the publisher's ad manager: the banner is a box "AD" drawn at the
// top of the screen while the view is enabled.
using UnityEngine;

public class AdNetAds : MonoBehaviour
{
  void OnGUI()
  {
    GUI.Box(new Rect(Screen.width / 4f, 0, Screen.width / 2f, Screen.height / 10f), "AD");
  }
}

namespace Mivalix.Ads
{
  public static class AdManager
  {
    public static int minInterstitialDisplayPeriodInSec;
  }
}
