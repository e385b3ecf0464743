/*
 * Checks the shop: its tabs and product rows, the purchase dialog, what a paid product changes in
 * the main menu, and how the product list scrolls. Billing.paid is a static set of products whose
 * purchase succeeds; tests fill it before building a scene and clear it in finally, so the next
 * test, since tests run one at a time, finds it empty.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ShopTests
{
  [Fact]
  public void ShopTabsListTheirProductsAndEscapeLeavesStepByStep()
  {
    Scene scene = new Scene();
    // The shop hides the menu's AD banner; each tab lists its products in order, escape returns to
    // the tab buttons, and a last escape shows the banner again.
    Assert.DoesNotContain("\"AD\"", scene.Run("click shop", "screen"));
    string[][] tabs = { new[] { "ALL", "REMOVE ADS", "OUTFIT 1", "OUTFIT 2", "OUTFIT 3" }, new[] { "NO ADS", "REMOVE ADS" }, new[] { "OUTFITS", "OUTFIT 1", "OUTFIT 2", "OUTFIT 3" } };
    foreach (string[] tab in tabs)
    {
      string list = scene.Run("click " + tab[0], "screen");
      Assert.Equal(tab.Skip(1), Regex.Matches(list, "label \"(REMOVE ADS|OUTFIT \\d)\"").Select(m => m.Groups[1].Value));
      Assert.Contains("button \"OUTFITS\"", scene.Run("key escape", "screen"));
    }
    Assert.Contains("box \"AD\"", scene.Run("key escape", "screen"));
  }

  [Fact]
  public void UnpaidPurchaseShowsTheFailedDialogOverRowsThatDoNotAnswer()
  {
    Billing.paid.Add("OUTFIT 2");
    try
    {
      Scene scene = new Scene();
      // BUY hits Outfit 1, which is unpaid, so the failed dialog opens; 960,378 lies inside Outfit
      // 2's BUY at 832,324 256x108, but that row is disabled under the dialog.
      string dialog = scene.Run("click shop", "click OUTFITS", "click BUY", "click 960 378", "screen");
      Assert.Contains("PURCHASE FAILED.", dialog);
      Assert.Contains("button \"BUY\" 832,324 256x108 disabled", dialog);
      Assert.DoesNotContain("PURCHASE", scene.Run("click OK", "screen"));
      Assert.DoesNotContain("PURCHASE", scene.Run("click BUY", "key escape", "screen"));
      Assert.Equal(new[] { 0, 0 }, new[] { PlayerPrefs.GetInt("Outfit1"), PlayerPrefs.GetInt("Outfit2") });

      // With no dialog open, the same point buys Outfit 2, which is paid, and its button turns to
      // OWNED.
      string owned = scene.Run("click 960 378", "screen");
      Assert.Contains("PURCHASE SUCCESSFUL.", owned);
      Assert.Contains("button \"OWNED\" 832,324 256x108 disabled", owned);
      Assert.Equal(1, PlayerPrefs.GetInt("Outfit2"));
    }
    finally
    {
      Billing.paid.Clear();
    }
  }

  [Fact]
  public void RemovedAdsTakeTheBannerAwayAndMoveTheButtonsDown()
  {
    Billing.paid.Add("REMOVE ADS");
    try
    {
      Scene scene = new Scene();
      Assert.Contains("box \"AD\"", scene.Run("screen"));
      scene.Run("click shop", "click NO ADS", "click BUY", "click OK", "key escape", "key escape");
      foreach (string menu in new[] { scene.Run("screen"), scene.Run("scene menu", "screen") })
      {
        Assert.DoesNotContain("\"AD\"", menu);
        // With ads removed the menu has no banner and its buttons sit lower, both right away and
        // after the menu scene reloads.
        Assert.Contains("button \"SINGLE PLAY\" 864,522", menu);
        Assert.Contains("button \"CO-OP PLAY\" 864,612", menu);
        Assert.Contains("button \"CUSTOMIZE\" 64,612", menu);
      }
    }
    finally
    {
      Billing.paid.Clear();
    }
  }

  [Fact]
  public void PendingOutfitOpensTheOutfitsOnce()
  {
    Scene scene = new Scene();
    PlayerPrefs.SetInt("BuyOutfit", 2);
    Assert.Contains("label \"OUTFITS\"", scene.Run("scene menu", "screen"));
    Assert.Contains("CUSTOMIZE", scene.Run("scene menu", "screen"));
  }

  [Fact]
  public void ProductListDragsAndFlings()
  {
    Scene scene = new Scene();
    string dragged = scene.Run("click shop", "click ALL", "drag 400 500 400 480", "screen");
    Assert.InRange(Scene.ScrollY(dragged, "128,180"), 1, Scene.ScrollY(scene.Run("wait 1.1", "screen"), "128,180") - 1);
  }
}
