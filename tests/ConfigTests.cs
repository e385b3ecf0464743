/*
 * Checks how a run takes its remote config: a loopback listener answers every HTTP request with
 * one fixed status and body, and it is made the default proxy so the program's fetch reaches it.
 * Start first sets MenuManager's private statics once and initAds, and the ad period, so each test
 * begins from the same values, then gives the scene 0.1 seconds before the proxy is set back.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ConfigTests
{
  /// <summary>
  /// Raised on the listener's thread; xUnit makes a new instance for each test, so this counts one
  /// test's requests.
  /// </summary>
  private int requests;

  // A new run of the program, as a new process would start it, with the remote config answered by this test's own listener.
  Scene Start(string status, string body)
  {
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    Task.Run(() =>
    {
      while (true)
      {
        using Socket client = listener.AcceptSocket();
        requests++;
        client.Receive(new byte[4096]);
        client.Send(Encoding.UTF8.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n{body}"));
      }
    });
    HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
    Static("once", true);
    Static("initAds", false);
    Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec = 5;
    try
    {
      Scene scene = new Scene();
      scene.Run("wait 0.1");
      return scene;
    }
    finally
    {
      // Set back in finally, so a scene that throws still leaves later HTTP calls off this proxy.
      HttpClient.DefaultProxy = new WebProxy();
      listener.Stop();
    }
  }

  static object Static(string name, object value = null)
  {
    FieldInfo field = typeof(MenuManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
    if (value != null) field.SetValue(null, value);
    return field.GetValue(null);
  }

  [Fact]
  public void ConfigSetsRegionAdsAndAdPeriodOnceARun()
  {
    Scene scene = Start("200 OK", "<config><cob><photonregion>eu</photonregion><initad>1</initad><adperiodsec>60</adperiodsec></cob></config>");
    Assert.Equal(new object[] { "eu", true, 60 }, new[] { PlayerPrefs.GetString("NetworkRegion"), Static("initAds"), Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec });
    Assert.Contains("Photon: connected to eu", scene.Run("scene menu", "wait 0.1", "click CO-OP PLAY", "wait 0.1"));
    // Reloading the menu and connecting did not fetch the config again, so the run made one
    // request.
    Assert.Equal(1, requests);
  }

  [Fact]
  public void MissingNodeKeepsWhatWasSetBeforeIt()
  {
    // A missing initad stops the reading there: jp, which comes before it, is saved, while initAds
    // stays false and the period stays 5 even though adperiodsec says 60.
    Start("200 OK", "<config><cob><photonregion>jp</photonregion><adperiodsec>60</adperiodsec></cob></config>");
    Assert.Equal(new object[] { "jp", false, 5 }, new[] { PlayerPrefs.GetString("NetworkRegion"), Static("initAds"), Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec });
  }

  [Fact]
  public void FailedDownloadChangesNothing()
  {
    Start("404 Not Found", "<config><cob><photonregion>jp</photonregion><initad>1</initad><adperiodsec>60</adperiodsec></cob></config>");
    Assert.Equal(new object[] { false, false, 5 }, new[] { PlayerPrefs.HasKey("NetworkRegion"), Static("initAds"), Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec });
  }
}
