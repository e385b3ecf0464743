using UnityEngine;
using System.Collections.Generic;

// The shop: a front page with a button per tab, and each tab's products in a list the menu flings.
public class MenuShopManager : MonoBehaviour, IGUI
{
  [HideInInspector] public PurchaseState purchaseState = PurchaseState.None;
  [HideInInspector] public Vector2 buyScroll = Vector2.zero;
  [HideInInspector] public bool removeAds;

  private string[] tabs = new string[] { "ALL", "NO ADS", "OUTFITS" };
  private int tab;

  void Awake()
  {
    removeAds = PlayerPrefs.GetInt("RemoveAds") == 1;
    GUIDrawer.Register(this);
  }

  void OnDestroy()
  {
    GUIDrawer.Unregister(this);
  }

  // Closed: back to the main menu. Tab -1: the front page. Any other: that tab's products, from the top.
  public void ActivateShop(bool isOn, int tab)
  {
    if (!isOn)
    {
      MenuManager.me.menuState = MenuState.Menu;
    }
    else if (tab == -1)
    {
      MenuManager.me.menuState = MenuState.Shop;
    }
    else
    {
      this.tab = tab;
      buyScroll = Vector2.zero;
      MenuManager.me.menuState = MenuState.Buy;
      // A pending outfit request opens the shop by itself once, not at every start.
      if (tab == 2) PlayerPrefs.SetInt("BuyOutfit", -1);
    }
  }

  public void OnDGUI()
  {
    if (MenuManager.me.menuState == MenuState.Shop)
    {
      GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
      if (DGUI.Button(2f, 1f, 5f, 2f, "BACK", DGUI.HAlign.LEFT)) ActivateShop(false, -1);
      for (int i = 0; i < tabs.Length; i++)
      {
        if (DGUI.Button(20f, 5f + i * 4, 16f, 3f, tabs[i], DGUI.HAlign.CENTER)) ActivateShop(true, i);
      }
    }

    // The purchase dialog is drawn over the shop; the shop's buttons are disabled under it.
    if ((MenuManager.me.menuState == MenuState.Shop || MenuManager.me.menuState == MenuState.Buy) && purchaseState != PurchaseState.None)
    {
      GUI.Box(DGUI.Rect(10f, 5f, 20f, 10f, DGUI.HAlign.LEFT), string.Empty);
      DGUI.Label(20f, 6f, 18f, 4f, purchaseState == PurchaseState.Success ? "PURCHASE SUCCESSFUL." : "PURCHASE FAILED.", DGUI.HAlign.CENTER);
      if (DGUI.Button(20f, 11f, 6f, 2f, "OK", DGUI.HAlign.CENTER)) purchaseState = PurchaseState.None;
    }
  }

  public void DrawBuyGUI()
  {
    GUI.enabled = purchaseState == PurchaseState.None;
    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    if (DGUI.Button(2f, 1f, 5f, 2f, "BACK", DGUI.HAlign.LEFT)) ActivateShop(true, -1);
    DGUI.Label(20f, 1f, 16f, 2f, tabs[tab], DGUI.HAlign.CENTER);

    List<string> products = Products();
    // Rows are 4 grid rows apart in a view 14 rows high.
    buyScroll = GUI.BeginScrollView(DGUI.Rect(4f, 5f, 32f, 14f, DGUI.HAlign.LEFT), buyScroll, DGUI.Rect(4f, 5f, 31f, Mathf.Max(14f, 4f * products.Count), DGUI.HAlign.LEFT), GUIStyle.none, GUIStyle.none);
    for (int i = 0; i < products.Count; i++)
    {
      DGUI.Label(5f, 5f + i * 4, 20f, 3f, products[i], DGUI.HAlign.LEFT);
      if (PlayerPrefs.GetInt(Key(products[i])) == 1)
      {
        GUI.enabled = false;
        DGUI.Button(26f, 5f + i * 4, 8f, 3f, "OWNED", DGUI.HAlign.LEFT);
        GUI.enabled = purchaseState == PurchaseState.None;
      }
      else if (DGUI.Button(26f, 5f + i * 4, 8f, 3f, "BUY", DGUI.HAlign.LEFT))
      {
        Buy(products[i]);
      }
    }
    GUI.EndScrollView();
    GUI.enabled = true;
  }

  // Tab 0 lists all; every player has the first outfit.
  List<string> Products()
  {
    List<string> products = new List<string>();
    if (tab != 2) products.Add("REMOVE ADS");
    if (tab != 1)
    {
      for (int i = 1; i < MenuManager.me.outfits.Length; i++) products.Add("OUTFIT " + i);
    }
    return products;
  }

  string Key(string product)
  {
    return product == "REMOVE ADS" ? "RemoveAds" : "Outfit" + product.Substring(7);
  }

  void Buy(string product)
  {
    if (!Billing.Purchase(product))
    {
      purchaseState = PurchaseState.Failed;
      return;
    }
    PlayerPrefs.SetInt(Key(product), 1);
    if (product == "REMOVE ADS") removeAds = true;
    purchaseState = PurchaseState.Success;
  }
}
