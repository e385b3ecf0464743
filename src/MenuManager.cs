/*
 * Drives the start-up menu scene: menuState is a state machine that picks which screen OnDGUI
 * draws each frame, while Update handles the back key, drag-to-scroll momentum and joystick button
 * capture. Awake loads settings, key bindings, experience and the player name from PlayerPrefs,
 * and they are written back as they change. The co-op path connects to Photon and joins a typed
 * lobby for each game mode. It keeps that lobby's room list in rooms, filters it for display, then
 * creates or joins a room. Photon callbacks near the end of the class move menuState on success or
 * failure, and a joined room loads the "loading" scene after LevelToBeLoaded and GameMode have
 * been stored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Registered with GUIDrawer in Awake and unregistered in OnDestroy, so its OnDGUI drawing lasts
/// exactly as long as this component.
/// </summary>
public class MenuManager : MonoBehaviour, IGUI
{
  /// <summary>
  /// Assigned in Awake, so a newer instance replaces the reference.
  /// </summary>
  public static MenuManager me; //Singleton.

  /// <summary>
  /// Set when a mode tile is chosen. It selects GUISurvival or GUINewModes and changes which rooms
  /// FilterRooms counts as joinable.
  /// </summary>
  [HideInInspector] public GameMode gameMode;
  /// <summary>
  /// Current screen. OnDGUI reads it to choose a draw method, and Update reads it for back-key
  /// handling, scrolling and joystick capture.
  /// </summary>
  [HideInInspector] public MenuState menuState;
  public MenuShopManager menuShopManager;

  public GUISkin skin;
  public Texture2D comingSoon;
  public Texture2D optionsIcon;
  public Texture2D shopIcon;
  public Texture2D editIcon;
  public Texture2D infoIcon;
  /// <summary>
  /// GUIModeSelection indexes elements 0 to 5, one tile per mode. Its Length is also the offset
  /// between stored new-mode room levels and their row and name indices.
  /// </summary>
  public Texture2D[] modeSelectionTextures;
  /// <summary>
  /// Element 0 is the "all levels" tile in the filter column, and level n is drawn with element n +
  /// 1, so Length - 1 levels are playable.
  /// </summary>
  public Texture2D[] levelTextures;
  /// <summary>
  /// Same layout as levelTextures for the non-survival modes: element 0 is the "all" filter tile,
  /// and map n uses element n + 1.
  /// </summary>
  public Texture2D[] newModeTextures;
  public Material[] outfits;
  public AudioSource musicAS;//For music.
  public AudioSource[] zombieAS;//For footstep sounds.
  public GameObject swat;//Preview on menu background.
  public GameObject[] disableObjects;//Hidden while in the multiplayer screens.
  /// <summary>
  /// Loaded from PlayerPrefs in Awake with a default of 1. Utility.XPToLevel turns it into the
  /// level that gates survival waves.
  /// </summary>
  [HideInInspector] public int experiencePoints;
  public Texture2D progressBar;
  public Texture2D progressBarBg;
  public Texture2D logo;
  public Texture2D levelBg;
  public AdNetAds adnetad;

  private int graphicsSetting;//0 = LOW, 1 = MID, 2 = HIGH
  /// <summary>
  /// Last committed graphics choice. The selection grid is drawn from it, and a result that differs
  /// marks a new pick.
  /// </summary>
  private int graphicsSettingPrev;
  /// <summary>
  /// Non-default lobby remembered by OnJoinedLobby so the failure screens can join it again.
  /// </summary>
  private TypedLobby joinedLobby;
  private Rect modeSelectionTexture;
  private Rect levelSelectionTexture;
  private Rect levelSelectionButton;
  /// <summary>
  /// Seconds since release for each scroll area, used as the Lerp factor. Lerp clamps the factor at
  /// 1, so momentum always reaches zero one second after release.
  /// </summary>
  private float roomLerpTimer;
  private float filterLerpTimer;
  private float buyLerpTimer;
  private float modeLerpTimer;
  private float roomScrollHeight;
  private float lastFilterUpdate;
  private float modeScrollMag;
  private string[] graphicsSettings = new string[] { "LOW", "MID", "HIGH" };
  /// <summary>
  /// Each xScrollSpeed is the offset applied to its scroll position this frame. Each
  /// lastXScrollSpeed is the speed last measured during the drag, where the decay starts.
  /// </summary>
  private Vector2 roomScrollSpeed = Vector2.zero;
  private Vector2 lastRoomScrollSpeed = Vector2.zero;
  private Vector2 filterScrollSpeed = Vector2.zero;
  private Vector2 lastFilterScrollSpeed = Vector2.zero;
  private Vector2 buyScrollSpeed = Vector2.zero;
  private Vector2 lastBuyScrollSpeed = Vector2.zero;
  private Vector2 modeScrollSpeed = Vector2.zero;
  private Vector2 lastModeScrollSpeed = Vector2.zero;
  /// <summary>
  /// Positions of the four scroll views. Update advances them by momentum, and the GUI scroll views
  /// write back changes the user makes directly.
  /// </summary>
  private Vector2 roomScroll = Vector2.zero;
  private Vector2 filterScroll = Vector2.zero;
  private Vector2 buyScroll = Vector2.zero;
  private Vector2 modeScroll = Vector2.zero;
  private Vector3 deltaPosition = Vector3.zero;
  private Vector3 prevMousePosition = Vector3.zero;
  /// <summary>
  /// Latest lobby room list from OnReceivedRoomListUpdate. It is null until the first update, and
  /// the multiplayer screens check for that before drawing.
  /// </summary>
  private RoomInfo[] rooms;
  /// <summary>
  /// Rebuilt by FilterRooms at most every 0.25 seconds. filteredRooms holds the non-full rooms that
  /// match the filter; filteredJoinableRooms holds the subset RANDOM JOIN may pick from.
  /// </summary>
  private RoomInfo[] filteredRooms;
  private RoomInfo[] filteredJoinableRooms;
  /// <summary>
  /// Scroll area the current touch drags. Set in OnTouchDown and cleared in OnTouchUp.
  /// </summary>
  private ScrollType scrollType;
  /// <summary>
  /// Stored room level to show, or -1 for every level.
  /// </summary>
  private int filter = -1;
  /// <summary>
  /// One generated name for each placeholder "Create" row, indexed by level. Awake sizes it to the
  /// larger of the two level counts.
  /// </summary>
  private string[] randomRoomNames;
  private System.Threading.Thread watchDogThread;
  /// <summary>
  /// Saved as StartMaxWave when a single-player level is started.
  /// </summary>
  private bool startAtMaxWave = true;
  private bool isSoundOn = true;
  /// <summary>
  /// Each Prev field holds the committed on/off state that its Options toggle displays. A toggle
  /// result that differs from its Prev field is a change.
  /// </summary>
  private bool isSoundOnPrev = true;
  private bool isMusicOn = true;
  private bool isMusicOnPrev = true;
  private bool isJoystickOn = true;
  private bool isJoystickOnPrev = true;
  private float sensitivity = 1f;
  private string playerName = "Player";
  private string playerNamePrev = string.Empty;
  private static float nextHeyzapAd = -1f;
  private static string region = "us";
  /// <summary>
  /// Static, so ReadConfig fetches the remote config only once per application run, even when the
  /// menu scene loads again.
  /// </summary>
  private static bool once = true;
  private static CloudRegionCode photonRegion = CloudRegionCode.none;
  GUIStyle clearstyle = new GUIStyle();
  /// <summary>
  /// Set when the menu itself disconnects, so that OnDisconnectedFromPhoton does not switch to the
  /// ConnectionFail screen.
  /// </summary>
  private bool isDisconnecting;
  /// <summary>
  /// When this is true at pause time, OnApplicationPause keeps the connection and starts the
  /// watchdog instead of disconnecting.
  /// </summary>
  private bool isAdShown;
  /// <summary>
  /// Set once a drag on the mode screen moves far enough. It blocks the mode buttons until the next
  /// touch begins.
  /// </summary>
  private bool isModeScrolling;
  private static bool initAds = false;
  private string joystickSetupbuttonText = "Cancel";
  /// <summary>
  /// Current step of the joystick binding sequence that Update drives.
  /// </summary>
  private JoystickSetupState joystickSetupState = JoystickSetupState.Fire;
  private Rect joystickDirectionsLabel;
  private int pressedButton;
  private float photonTimeWaitTimer = 0f;

  void Awake()
  {
    me = this;
    // Resets the time scale so that coroutine waits and Time.deltaTime-based scrolling run at
    // normal speed, whatever value was left before this scene.
    Time.timeScale = 1.0f;

    // If Photon is still connected when the scene loads, the menu opens directly on the
    // multiplayer level list with the background objects hidden. Otherwise it starts at the main
    // menu.
    if (!PhotonNetwork.connected)
    {
      menuState = MenuState.Menu;
    }
    else
    {
      PlayerPrefs.SetInt("IsSinglePlayer", 0);	
      menuState = MenuState.MultiPlayLevelSelection;
      ToggleDisableObjects(false);
    }

    Application.targetFrameRate = 60;
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    // Grid sizes must be computed before any DGUI.GridWidth or GridHeight is read, including the
    // joystick label rectangle on the next lines.
    DGUI.CalculateSizes();

    joystickDirectionsLabel = new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 2, DGUI.GridWidth * 32, DGUI.GridHeight * 16);

    // On first run the name is "Player " plus a number from 0 to 999999, because Random.Range with
    // int arguments excludes the upper bound.
    if (!PlayerPrefs.HasKey("PlayerName")) PlayerPrefs.SetString("PlayerName", "Player " + UnityEngine.Random.Range(0, 1000000).ToString());
    playerName = PlayerPrefs.GetString("PlayerName");
    playerNamePrev = PlayerPrefs.GetString("PlayerName");
    if (!PlayerPrefs.HasKey("IsSoundOn")) PlayerPrefs.SetInt("IsSoundOn", 1);	
    this.startAtMaxWave = PlayerPrefs.GetInt("StartMaxWave", 1) == 1;
    // The stored flag is inverted twice. isSoundOn becomes true when the pref is not 1, so
    // isSoundOnPrev is true when it is 1; isSoundOnPrev is what the toggle shows and what the
    // audio code below reads. Music and joystick follow the same pattern, and the joystick default
    // of 0 leaves isJoystickOnPrev false.
    isSoundOn = PlayerPrefs.GetInt("IsSoundOn") != 1;
    isSoundOnPrev = !isSoundOn;
    if (!PlayerPrefs.HasKey("IsMusicOn")) PlayerPrefs.SetInt("IsMusicOn", 1);	
    isMusicOn = PlayerPrefs.GetInt("IsMusicOn") != 1;
    isMusicOnPrev = !isMusicOn;
    if (!PlayerPrefs.HasKey("IsJoystickOn")) PlayerPrefs.SetInt("IsJoystickOn", 0);	
    isJoystickOn = PlayerPrefs.GetInt("IsJoystickOn") != 1;
    isJoystickOnPrev = !isJoystickOn;
    if (!PlayerPrefs.HasKey("Sensitivity")) PlayerPrefs.SetFloat("Sensitivity", 2f);
    // Default sensitivity is 2, inside the 0.25 to 5 range of the options slider.
    sensitivity = PlayerPrefs.GetFloat("Sensitivity", 2f);
    if (!PlayerPrefs.HasKey("GraphicsSetting")) PlayerPrefs.SetInt("GraphicsSetting", 1);
    graphicsSetting = PlayerPrefs.GetInt("GraphicsSetting");
    graphicsSettingPrev = graphicsSetting;
    // The stored 0, 1 or 2 is passed directly as the Unity quality level index.
    QualitySettings.SetQualityLevel(graphicsSetting);
    if (!PlayerPrefs.HasKey("ExperiencePoints")) PlayerPrefs.SetInt("ExperiencePoints", 1);	
    experiencePoints = PlayerPrefs.GetInt("ExperiencePoints");

    // Applies the restored music state. Sound below is only muted here; when sound is on, the
    // sources stay as they were set up.
    if (!isMusicOnPrev) musicAS.Pause();
    else musicAS.Play();

    for (int i = 0; i < zombieAS.Length; i++)
    {
      if (!isSoundOnPrev)
      {
        zombieAS[i].volume = 0;
        zombieAS[i].Pause();
      }
    }

    if (!PlayerPrefs.HasKey("SelectedOutfit")) PlayerPrefs.SetInt("SelectedOutfit", 0);	
    // The saved outfit index must be valid for outfits, or SetOutfit fails.
    SetOutfit(PlayerPrefs.GetInt("SelectedOutfit"));
    if (!PlayerPrefs.HasKey("Flag")) PlayerPrefs.SetInt("Flag", 63);
    SetFlag(PlayerPrefs.GetInt("Flag"));

    // -1 means no pending outfit purchase. This is written before DoAdFunctions runs, so on a
    // first run the shop stays closed.
    if (!PlayerPrefs.HasKey("BuyOutfit")) PlayerPrefs.SetInt("BuyOutfit", -1);

    // Example: 7 level textures and 4 new-mode textures give Max(6, 3) = 6 names, enough for both
    // the survival and the new-mode placeholder rows.
    randomRoomNames = new string[Mathf.Max(levelTextures.Length - 1, newModeTextures.Length - 1)];
    for (int i = 0; i < randomRoomNames.Length; i++) randomRoomNames[i] = Utility.RandomRoomName();

    // Each binding takes its Constants default on first run, and the saved value is then copied
    // back, so Constants holds the persisted binding.
    if (!PlayerPrefs.HasKey("JKeyEscape")) PlayerPrefs.SetInt("JKeyEscape", Constants.JKeyEscape);
    Constants.JKeyEscape = PlayerPrefs.GetInt("JKeyEscape");
    if (!PlayerPrefs.HasKey("JKeyFire")) PlayerPrefs.SetInt("JKeyFire", Constants.JKeyFire);
    Constants.JKeyFire = PlayerPrefs.GetInt("JKeyFire");
    if (!PlayerPrefs.HasKey("JKeyReload")) PlayerPrefs.SetInt("JKeyReload", Constants.JKeyReload);
    Constants.JKeyReload = PlayerPrefs.GetInt("JKeyReload");
    if (!PlayerPrefs.HasKey("JKeySwitch")) PlayerPrefs.SetInt("JKeySwitch", Constants.JKeySwitch);
    Constants.JKeySwitch = PlayerPrefs.GetInt("JKeySwitch");
    if (!PlayerPrefs.HasKey("JKeyRepair")) PlayerPrefs.SetInt("JKeyRepair", Constants.JKeyRepair);
    Constants.JKeyRepair = PlayerPrefs.GetInt("JKeyRepair");

    // Opens the shop with argument 2 only when a BuyOutfit value other than -1 is stored.
    DoAdFunctions();
    NotificationManager.Init(skin);

    // Calls Utility.RateApp after a two-second delay.
    StartCoroutine(RateAsync());

    GUIDrawer.Register (this);

  }
  
  void Start()
  {
     StartCoroutine (ReadConfig ());
  }
  
  void OnDestroy(){
     GUIDrawer.Unregister (this);
  }

  /// <summary>
  /// Downloads an XML config once per run and copies three values from its cob element.
  /// photonregion goes to the NetworkRegion pref that ConnectToPhoton reads, initad goes to
  /// initAds, and adperiodsec goes to AdManager.minInterstitialDisplayPeriodInSec.
  /// </summary>
  private IEnumerator ReadConfig()
  {
    if(once) {
      once = false;
      WWW www = new WWW("http://appconfig.example/Config.xml");
      
      yield return www;
      
      // On a download error nothing changes, and any region stored earlier stays in place.
      if(www.error == null) {           
        try
        {
          XmlDocument doc = new XmlDocument();
          // Keeps the parser from resolving external entities or DTDs while loading the text.
          doc.XmlResolver = null;
          doc.LoadXml(www.text);
          // A missing node or a non-integer period throws, and the empty catch swallows it. Values
          // assigned before the failing line stay set, so a bad adperiodsec still leaves the new
          // region saved.
          region = doc.DocumentElement.SelectSingleNode("cob").SelectSingleNode("photonregion").InnerText;
          PlayerPrefs.SetString("NetworkRegion", region);
          MenuManager.initAds = (doc.DocumentElement.SelectSingleNode("cob").SelectSingleNode("initad").InnerText == "1");
          Mivalix.Ads.AdManager.minInterstitialDisplayPeriodInSec = int.Parse ( doc.DocumentElement.SelectSingleNode("cob").SelectSingleNode("adperiodsec").InnerText);
        }
        catch {}
      } 
      
      www.Dispose();
      www = null; 
    }   
  }
  
  IEnumerator RateAsync()
  {
    yield return new WaitForSeconds(2);
    Utility.RateApp();
  }

  void DoAdFunctions()
  {
    if (PlayerPrefs.GetInt("BuyOutfit") != -1)
    {
      menuShopManager.ActivateShop(true, 2);
    }
  }

  void Update()
  {
    // The back key moves one level up the menu. In Shop and Buy it first cancels a purchase in
    // progress, and only a second press leaves that screen.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      switch (menuState)
      {
        case MenuState.Menu:
          Application.Quit();
          break;
        case MenuState.MultiPlayLevelSelection:
          menuState = MenuState.ModeSelection;
          break;
        case MenuState.ModeSelection:
          // Leaving mode selection disconnects and shows the background objects again.
          // isDisconnecting marks this disconnect as requested.
          PhotonNetwork.Disconnect();
          ToggleDisableObjects(true);
          menuState = MenuState.Menu;
          isDisconnecting = true;
          break;
        case MenuState.SinglePlayLevelSelection:
          menuState = MenuState.Menu;
          break;
        case MenuState.CounterSelection:
          menuState = MenuState.Menu;
          break;
        case MenuState.Options:
          menuState = MenuState.Menu;
          break;
        case MenuState.Shop:
          if (menuShopManager.purchaseState == PurchaseState.None)
          {
            menuShopManager.ActivateShop(false, -1);
          }
          else
          {
            menuShopManager.purchaseState = PurchaseState.None;
          }
          break;
        case MenuState.Buy:
          if (menuShopManager.purchaseState == PurchaseState.None)
          {
            menuShopManager.ActivateShop(true, -1);
          }
          else
          {
            menuShopManager.purchaseState = PurchaseState.None;
          }
          break;
        case MenuState.JoystickSetup:
          // Resets the capture sequence so the next setup starts again at Fire.
          joystickSetupState = JoystickSetupState.Fire;
          menuState = MenuState.Options;
          break;
      }
    }

    // While a finger drags an area, its speed follows the latest measurement. After release, the
    // speed falls linearly from the last measured value to zero as the timer runs from 0 to 1
    // second. Example: a last speed of (0, 30) half a second after release gives (0, 15) per
    // frame.
    if (menuState == MenuState.MultiPlayLevelSelection)
    {
      if (scrollType != ScrollType.Filters)
      {
        filterLerpTimer += Time.deltaTime;
        filterScrollSpeed = Vector2.Lerp(lastFilterScrollSpeed, Vector2.zero, filterLerpTimer);
      }
      else
      {
        filterScrollSpeed = lastFilterScrollSpeed;
      }
      if (scrollType != ScrollType.Rooms)
      {
        roomLerpTimer += Time.deltaTime;
        roomScrollSpeed = Vector2.Lerp(lastRoomScrollSpeed, Vector2.zero, roomLerpTimer);
      }
      else
      {
        roomScrollSpeed = lastRoomScrollSpeed;
      }
      if (filterScrollSpeed.sqrMagnitude > 0f)
      {
        filterScroll += filterScrollSpeed;
      }
      if (roomScrollSpeed.sqrMagnitude > 0f)
      {
        roomScroll += roomScrollSpeed;
      }
    }

    if (menuState == MenuState.Buy)
    {
      if (scrollType != ScrollType.Buy)
      {
        buyLerpTimer += Time.deltaTime;
        buyScrollSpeed = Vector2.Lerp(lastBuyScrollSpeed, Vector2.zero, buyLerpTimer);
      }
      else
      {
        buyScrollSpeed = lastBuyScrollSpeed;
      }
      if (buyScrollSpeed.sqrMagnitude > 0f)
      {
        // Momentum is pushed to the shop manager, which draws the buy list.
        buyScroll += buyScrollSpeed;
        menuShopManager.buyScroll = buyScroll;
      }
    }

    if (menuState == MenuState.ModeSelection)
    {
      if (scrollType != ScrollType.Mode)
      {
        modeLerpTimer += Time.deltaTime;
        modeScrollSpeed = Vector2.Lerp(lastModeScrollSpeed, Vector2.zero, modeLerpTimer);
      }
      else
      {
        modeScrollSpeed = lastModeScrollSpeed;        
      }
      
      if (modeScrollSpeed.sqrMagnitude > 0f)
      {
        modeScroll += modeScrollSpeed;
      }
    }

    // Each state takes the first joystick button pressed this frame, saves it immediately and
    // moves on: Fire, Reload, Switch, Repair, Escape, then Complete. GetKeyDown is true only in
    // the frame of the press, so one press binds exactly one action.
    if (menuState == MenuState.JoystickSetup)
    {
      pressedButton = GetPressedButton();
      switch (joystickSetupState)
      {
        case JoystickSetupState.Fire:
          if (pressedButton != -1)
          {
            Constants.JKeyFire = pressedButton;
            PlayerPrefs.SetInt("JKeyFire", Constants.JKeyFire);
            joystickSetupState = JoystickSetupState.Reload;
          }
          break;
        case JoystickSetupState.Reload:
          if (pressedButton != -1)
          {
            Constants.JKeyReload = pressedButton;
            PlayerPrefs.SetInt("JKeyReload", Constants.JKeyReload);
            joystickSetupState = JoystickSetupState.Switch;
          }
          break;
        case JoystickSetupState.Switch:
          if (pressedButton != -1)
          {
            Constants.JKeySwitch = pressedButton;
            PlayerPrefs.SetInt("JKeySwitch", Constants.JKeySwitch);
            joystickSetupState = JoystickSetupState.Repair;
          }
          break;
        case JoystickSetupState.Repair:
          if (pressedButton != -1)
          {
            Constants.JKeyRepair = pressedButton;
            PlayerPrefs.SetInt("JKeyRepair", Constants.JKeyRepair);
            joystickSetupState = JoystickSetupState.Escape;
          }
          break;
        case JoystickSetupState.Escape:
          if (pressedButton != -1)
          {
            Constants.JKeyEscape = pressedButton;
            PlayerPrefs.SetInt("JKeyEscape", Constants.JKeyEscape);
            joystickSetupState = JoystickSetupState.Complete;
          }
          break;
        case JoystickSetupState.Complete:
          //Wait for user to press confirm button
          break;
      }
    }

    // The order matters. In the press frame, OnTouchDown records the start point before OnTouch
    // measures, so the first delta is zero. In the release frame, OnTouch has already run before
    // OnTouchUp takes its last sample.
    if (Input.GetMouseButtonDown(0)) OnTouchDown();
    if (Input.GetMouseButton(0)) OnTouch();
    if (Input.GetMouseButtonUp(0)) OnTouchUp();

    // Pulls the shop's scroll position back each frame, so a drag made inside the shop's own
    // scroll view is not overwritten by the next momentum step.
    buyScroll = menuShopManager.buyScroll;
    // The ad component runs only on the main menu, and only while removeAds is false.
    this.adnetad.enabled = (this.menuState == MenuState.Menu && !this.menuShopManager.removeAds);
  }

  /// <summary>
  /// Drawn through GUIDrawer each GUI pass. It applies the skin, prepares customStyles[2] (the
  /// style of the buttons laid over level and mode textures), then dispatches on menuState.
  /// ConnectingToLobby and Connecting share one screen, and Shop has no case here.
  /// </summary>
  public void OnDGUI()
  {
    GUI.skin = skin;
    skin.customStyles[2].fontSize = DGUI.FontSizeLarge;
    skin.customStyles[2].alignment = TextAnchor.MiddleCenter;

    switch (menuState)
    {
      case MenuState.Menu:
        GUIMainMenu();
        break;
      case MenuState.Options:
        GUIOptions();
        break;
      case MenuState.ModeSelection:
        GUIModeSelection();
        break;
      case MenuState.SinglePlayLevelSelection:
        GUISinglePlay();
        break;
      case MenuState.MultiPlayLevelSelection:
        // Survival rooms carry a wave and use levelTextures. Every other mode goes through
        // GUINewModes.
        if (gameMode == GameMode.Survival)
          GUISurvival();
        else
          GUINewModes();
        break;
      case MenuState.FetchingRoomList:
        GUIFetchingRoomList();
        break;
      case MenuState.CounterSelection:
        GUICounter();
        break;
      case MenuState.ConnectingToLobby:
        GUIConnecting();
        break;
      case MenuState.Connecting:
        GUIConnecting();
        break;
      case MenuState.ConnectionFail:
        GUIConnectionFail();
        break;
      case MenuState.ServerIssues:
        GUIServerIssues();
        break;
      case MenuState.JoinFail:
        GUIJoinFail();
        break;
      case MenuState.Buy:
        menuShopManager.DrawBuyGUI();
        break;
      case MenuState.JoystickSetup:
        GUIJoystickSetup();
        break;
    }
  }

  void GUIMainMenu()
  {
    GUI.skin.button.fontSize = DGUI.FontSizeLarge;
    
    clearstyle.alignment = TextAnchor.UpperRight;
    // The logo is drawn as a button with a plain style, and its click result is ignored.
    GUI.Button(new Rect(DGUI.GridWidth * 20, 0, DGUI.GridWidth * 18, DGUI.GridHeight * 8), logo, clearstyle);
    
    //Options.
    if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2), optionsIcon))
    {
      menuState = MenuState.Options;
    }
    //Shop.
    if (GUI.Button(new Rect(DGUI.GridWidth * 7, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2), shopIcon)) menuShopManager.ActivateShop(true, -1);
    if (GUI.Button(new Rect(DGUI.GridWidth * 12, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2), infoIcon)) 
        Application.OpenURL ( "market://search?q=pub:Mivalix" );
        
    // When removeAds is set, the play buttons are drawn 6 grid rows lower. For example, SINGLE
    // PLAY sits at row 14.5 instead of 8.5.
    float adOffset = menuShopManager.removeAds ? 6 : 0;
    
    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    GUI.skin.button.alignment = TextAnchor.MiddleCenter;
    if (GUI.Button(new Rect(DGUI.GridWidth * 27, DGUI.GridHeight * (8.5f + adOffset), DGUI.GridWidth * 11, DGUI.GridHeight * 2), "SINGLE PLAY"))
    {
      // IsSinglePlayer is saved as 1 on this path, and as 0 on the co-op path and in Awake when
      // Photon is already connected.
      PlayerPrefs.SetInt("IsSinglePlayer", 1);	
      menuState = MenuState.SinglePlayLevelSelection;
      NotificationManager.RegisterNotifications();
    }
    if (GUI.Button(new Rect(DGUI.GridWidth * 27, DGUI.GridHeight * (11f + adOffset), DGUI.GridWidth * 11, DGUI.GridHeight * 2), "CO-OP PLAY"))
    {
      PlayerPrefs.SetInt("IsSinglePlayer", 0);	
      menuState = MenuState.ModeSelection;
      isDisconnecting = false;
      // When a new connection starts, ConnectToPhoton replaces this lobby with TypedLobby.Default.
      // It is kept only when Photon was already connected.
      PhotonNetwork.lobby = new TypedLobby("MultiPlayLobby", LobbyType.Default);
      if (!PhotonNetwork.connected) StartCoroutine(ConnectToPhoton());
      ToggleDisableObjects(false);
      NotificationManager.RegisterNotifications();
    }
    if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * (11f + adOffset), DGUI.GridWidth * 9, DGUI.GridHeight * 2), "CUSTOMIZE"))
    {
      // Loads the customize scene directly, without changing menuState.
      Application.LoadLevel("customize");
    }
  }

  IEnumerator ConnectToPhoton()
  {
    // Yielding one frame first means the caller's ModeSelection screen is drawn once before
    // ConnectingToLobby replaces it.
    yield return null;
    menuState = MenuState.ConnectingToLobby;
	  // The region name comes from the NetworkRegion pref, falling back to the name of
	  // CloudRegionCode.us. Enum.Parse is case-sensitive and throws on any name that is not a
	  // CloudRegionCode member, which ends this coroutine before it connects.
	  photonRegion = (CloudRegionCode) Enum.Parse(typeof(CloudRegionCode), PlayerPrefs.GetString("NetworkRegion", Enum.GetName(typeof(CloudRegionCode), CloudRegionCode.us)));
    // The same send rates are set again in OnConnectedToPhoton.
    PhotonNetwork.sendRate = 12;
    PhotonNetwork.sendRateOnSerialize = 10;
    PhotonNetwork.PhotonServerSettings.UseCloud("YOUR_PHOTON_APP_ID", photonRegion);
    PhotonNetwork.lobby = TypedLobby.Default;
    // The argument is the game version string, and Photon keeps clients with different version
    // strings apart.
    PhotonNetwork.ConnectUsingSettings ("4.0");
  }

  void GUIOptions()
  {
    GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
    // BACK saves sound, music and sensitivity. The graphics and joystick settings are saved as
    // soon as they change.
    if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
    {
      PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
      PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
      PlayerPrefs.SetFloat("Sensitivity", sensitivity);
      menuState = MenuState.Menu;
    }

    GUI.skin.label.fontSize = DGUI.FontSize5XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleLeft;
    GUI.Label(new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 3, DGUI.GridWidth * 24, DGUI.GridHeight * 2), "PREFERENCES");
    
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleRight;
    GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 7, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "SOUND");
    // The toggle is drawn from the committed Prev value, and a click returns the new value. The
    // block below applies it to every zombie source and saves it.
    isSoundOn = GUI.Toggle(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 7, DGUI.GridWidth * 2, DGUI.GridWidth * 2), isSoundOnPrev, string.Empty);
    if (isSoundOn != isSoundOnPrev) 
    {
      for (int i = 0; i < zombieAS.Length; i++)
      {
        if (!isSoundOn)
        {
          zombieAS[i].volume = 0;
          zombieAS[i].Pause();
        }
        else
        {
          zombieAS[i].volume = 1;
          zombieAS[i].Play();
        }
      }
      isSoundOnPrev = isSoundOn;
      PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
    }
    GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 9, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "MUSIC");
    isMusicOn = GUI.Toggle(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 9, DGUI.GridWidth * 2, DGUI.GridWidth * 2), isMusicOnPrev, string.Empty);
    if (isMusicOn != isMusicOnPrev) 
    {
      if (!isMusicOn) musicAS.Pause();
      else musicAS.Play();
      isMusicOnPrev = isMusicOn;
      PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 1 : 0);
    }

    GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 11, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "JOYSTICK");
    isJoystickOn = GUI.Toggle(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 11, DGUI.GridWidth * 2, DGUI.GridWidth * 2), isJoystickOnPrev, string.Empty);
    if (isJoystickOn != isJoystickOnPrev)
    {
      isJoystickOnPrev = isJoystickOn;
      PlayerPrefs.SetInt("IsJoystickOn", isJoystickOn ? 1 : 0);
    }
    // Because of the short-circuit, the JOY SETUP button is drawn only while joystick input is
    // enabled.
    if (isJoystickOn && GUI.Button(new Rect(DGUI.GridWidth * 24, DGUI.GridHeight * 11, DGUI.GridWidth * 9, DGUI.GridWidth * 2.5f), "JOY SETUP"))
    {
      menuState = MenuState.JoystickSetup;
    }

    GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 13, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "SENSITIVITY");
    sensitivity = GUI.HorizontalSlider(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 13.5f, DGUI.GridWidth * 12, DGUI.GridHeight * 1), sensitivity, 0.25f, 5.0f);

    GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 15, DGUI.GridWidth * 14, DGUI.GridHeight * 2), "GRAPHICS");
    // Three columns keep the three names on one row, and the returned index, 0 to 2, is also the
    // quality level.
    graphicsSetting = GUI.SelectionGrid(new Rect(DGUI.GridWidth * 21, DGUI.GridHeight * 15, DGUI.GridWidth * 12, DGUI.GridHeight * 2), graphicsSettingPrev, graphicsSettings, 3);
    if (graphicsSetting != graphicsSettingPrev)
    {
      PlayerPrefs.SetInt("GraphicsSetting", graphicsSetting);
      QualitySettings.SetQualityLevel(graphicsSetting);
      graphicsSettingPrev = graphicsSetting;
    }
  }

  void GUISinglePlay()
  {
    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    // Draws a 2 by 3 grid of level tiles. Tile (i, j) starts level i + j*3 and is shown with
    // texture i + j*3 + 1, because texture 0 is the "all" tile. Example: j = 1, i = 2 gives level
    // 5 and texture 6. The height, GridWidth*10*3/4, keeps each tile at 4:3.
    for (int j = 0; j < 2; j++)
    {
      for (int i = 0; i < 3; i++)
      {
        levelSelectionTexture = new Rect(DGUI.GridWidth * i * 12 + DGUI.GridWidth * 2.5f, DGUI.GridWidth * j * 8 + DGUI.GridHeight * 4, DGUI.GridWidth * 10 , DGUI.GridWidth * 10 *3/4);
        levelSelectionButton = levelSelectionTexture;
        GUI.DrawTexture(levelSelectionTexture, levelTextures[i + j * 3 + 1]);
        // The empty button covers the whole texture, so any point of the tile is clickable.
        if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2]))
        {
          // Stores the level, the wave choice and the survival GameMode before the loading scene
          // is opened.
          PlayerPrefs.SetInt("LevelToBeLoaded", i + j * 3);
          PlayerPrefs.SetInt("StartMaxWave", this.startAtMaxWave ? 1 : 0);
          PlayerPrefs.SetInt("GameMode", (int)GameMode.Survival);
          Application.LoadLevel("loading");
        }
      }
    }

    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
    {
      menuState = MenuState.Menu;
    }
    
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleRight;
    this.startAtMaxWave = GUI.Toggle(new Rect(DGUI.GridWidth * 33.5f, DGUI.GridHeight * 1, DGUI.GridHeight * 2, DGUI.GridHeight * 2), this.startAtMaxWave, string.Empty);
    // Shows the saved MaxWave, never less than 1.
    GUI.Label(new Rect(DGUI.GridWidth * 3, DGUI.GridHeight * 1, DGUI.GridWidth * 30, DGUI.GridHeight * 2), "Continue from (Wave " + Mathf.Max(1, PlayerPrefs.GetInt("MaxWave", 1)) + ")");
  }

  /// <summary>
  /// Draws the survival room screen only once Photon is inside a lobby and a room list has arrived.
  /// Until then nothing is drawn for this state.
  /// </summary>
  void GUISurvival()
  {
    if (PhotonNetwork.insideLobby && rooms != null)
    {
      GUI.skin.label.fontSize = DGUI.FontSizeXLarge;

      FilterRooms();

      // Content height is measured in grid rows. Each real room takes 3 rows. Placeholder rows add
      // 3 per level plus 0.5 with no filter, or 3.5 with a filter. The total is never below 14,
      // the viewport height. Example: 2 rooms, no filter and 7 level textures give 6 + 18.5 = 24.5
      // rows.
      roomScrollHeight = DGUI.GridHeight * Mathf.Max((3 * filteredRooms.Length) + ((filter == -1) ? ((3 * (levelTextures.Length - 1)) + 0.5f) : 3.5f), 14f);

      roomScroll = GUI.BeginScrollView(new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 30, DGUI.GridHeight * 14), roomScroll, new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 29, roomScrollHeight), GUIStyle.none, GUIStyle.none);
      int i = 0;
      for (i = 0; i < filteredRooms.Length; i++)
      {

        // Only rows whose top lies inside an 18.5-row window from the scroll position are drawn.
        // Example at scroll 0: row 4 starts at 17.125 rows and is drawn, while row 5 starts at
        // 20.125 and is skipped.
        if (i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 18.5f)
          DrawRoom(i, filteredRooms[i].name, (int)filteredRooms[i].customProperties["level"], 
                                            (int)filteredRooms[i].customProperties["wave"], filteredRooms[i].playerCount, true);
      }

      // Placeholder "Create" rows follow the real rooms, continuing the same row index i. There is
      // one per level with no filter, or just the filtered level, each at wave 1 with zero
      // players.
      if (filter == -1)
      {
        for (int j = 0; j < levelTextures.Length - 1; j++)
        {
          if (i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 18.5f)
            DrawRoom(i, randomRoomNames[j], j, 1
                   , 0, false);
          i++;
        }
      }
      else
      {
        if (i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 18.5f)
          DrawRoom(i, randomRoomNames[filter], filter, 1
                   , 0, false);
        i++;
      }
      GUI.EndScrollView();

      filterScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 8, DGUI.GridHeight * 14), filterScroll, new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 7, DGUI.GridHeight * 4 * levelTextures.Length), GUIStyle.none, GUIStyle.none);
      GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
      GUI.Box(new Rect(DGUI.GridWidth * 31, DGUI.GridHeight * 4.75f, DGUI.GridWidth * 8, DGUI.GridHeight * 4 * levelTextures.Length), string.Empty, skin.customStyles[1]);
      // k = 0 is the "all" tile and sets filter to -1. Any other k sets filter to k - 1, the
      // stored level of that texture. Resetting roomScroll shows the new list from its top.
      for (int k = 0; k < levelTextures.Length; k++)
      {
        levelSelectionTexture = new Rect(DGUI.GridWidth * 32, DGUI.GridHeight * k * 4 + DGUI.GridHeight * 5, DGUI.SquareWidth * 3.4f, DGUI.GridHeight * 3.4f);
        levelSelectionButton = levelSelectionTexture;
        GUI.DrawTexture(levelSelectionTexture, levelTextures[k]);
        if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2]))
        {
          filter = k - 1;
          roomScroll = Vector2.zero;
        }
      }
      GUI.EndScrollView();

      GUI.skin.label.fontSize = (int)(DGUI.FontSizeXLarge * 1.25f);
      // The header band is drawn after the scroll views so that it covers rows scrolled beneath
      // it.
      GUI.Box(new Rect(0, 0, Screen.width, DGUI.GridHeight * 5), string.Empty, skin.customStyles[0]);
      GUI.Label(new Rect(DGUI.GridWidth * 7, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 8, DGUI.GridHeight * 1.5f), "Room Name");
      GUI.skin.label.alignment = TextAnchor.MiddleCenter;
      GUI.Label(new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 4, DGUI.GridHeight * 1.5f), "Wave");
      GUI.Label(new Rect(DGUI.GridWidth * 18, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 6, DGUI.GridHeight * 1.5f), "Players");
      GUI.Label(new Rect(DGUI.GridWidth * 30, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), "Filter By");

      GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
      GUI.skin.label.alignment = TextAnchor.MiddleRight;
      GUI.Label(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * .1f, DGUI.GridWidth * 10, DGUI.GridHeight * 2), playerName);
      
      GUI.skin.label.alignment = TextAnchor.MiddleLeft;
      GUI.DrawTexture(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 2, DGUI.GridWidth * 12, DGUI.GridHeight * 1), progressBarBg);
      // The fill is 12 grid columns wide multiplied by Utility.CurrentXPLevelUpRatio.
      GUI.DrawTexture(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 2, DGUI.GridWidth * 12 * Utility.CurrentXPLevelUpRatio(experiencePoints), DGUI.GridHeight * 1), progressBar);
      GUI.skin.label.alignment = TextAnchor.MiddleCenter;
      GUI.Label(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 2.1f, DGUI.GridWidth * 12, DGUI.GridHeight * 1), "Level XP");
      
      GUI.DrawTexture(new Rect(DGUI.GridWidth * 35.5f, DGUI.GridHeight * 0.3f, DGUI.GridHeight * 2.8f, DGUI.GridHeight * 2.8f), levelBg);
      GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
      GUI.Label(new Rect(DGUI.GridWidth * 35.5f, DGUI.GridHeight * 0.3f, DGUI.GridHeight * 2.8f, DGUI.GridHeight * 2.8f), Utility.XPToLevel(experiencePoints).ToString());

      GUI.skin.label.fontSize = DGUI.FontSizeMedium;
      GUI.skin.label.alignment = TextAnchor.MiddleLeft;
      if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
      {
        menuState = MenuState.ModeSelection;
      }
      // RANDOM JOIN joins a random joinable room that passed the filter. If there is none, it
      // creates a hidden 4-player room on a random level at wave 1.
      if (GUI.Button(new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 1, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "RANDOM JOIN"))
      {
        menuState = MenuState.Connecting;
        if (filteredJoinableRooms.Length > 0)
        {
          PhotonNetwork.JoinRoom(filteredJoinableRooms[UnityEngine.Random.Range(0, filteredJoinableRooms.Length)].name);
        }
        else
        {
          Hashtable roomData = new Hashtable();
          roomData.Add("full", 0);
          roomData.Add("wave", 1);
          // The upper bound is excluded, so with 7 level textures the level is 0 to 5.
          int level = UnityEngine.Random.Range(0, levelTextures.Length - 1);
          roomData.Add("level", level);
          PlayerPrefs.SetInt("LevelToBeLoaded", level);
          RoomOptions ro = new RoomOptions();
          ro.cleanupCacheOnLeave = false;
          ro.customRoomProperties = roomData;
          ro.maxPlayers = 4;
          ro.isOpen = true;
          // Rooms start hidden. ToggleRoom makes a room open and visible once it is joined and not
          // full.
          ro.isVisible = false;
          // Only level and wave are exposed in lobby lists, and these are the keys FilterRooms and
          // the row drawing read.
          ro.customRoomPropertiesForLobby = new string[] { "level", "wave" };
          PhotonNetwork.CreateRoom(Utility.RandomRoomName(), ro , TypedLobby.Default );
        }
      }
    }
  }

  /// <summary>
  /// Same layout as GUISurvival for the other modes, but with no wave column, 12-player rooms, and
  /// stored levels placed after the survival levels.
  /// </summary>
  void GUINewModes()
  {
    if (PhotonNetwork.insideLobby && rooms != null)
    {
      GUI.skin.label.fontSize = DGUI.FontSizeXLarge;

      FilterRooms();

      roomScrollHeight = DGUI.GridHeight * Mathf.Max((3 * filteredRooms.Length) + ((filter == -1) ? ((3 * (newModeTextures.Length - 1)) + 0.5f) : 3.5f), 14f);

      roomScroll = GUI.BeginScrollView(new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 30, DGUI.GridHeight * 14), roomScroll, new Rect(0, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 29, roomScrollHeight), GUIStyle.none, GUIStyle.none);
      int i = 0;
      for (i = 0; i < filteredRooms.Length; i++)
      {
        if (i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 18.5f)
          DrawNewModeRoom(i, filteredRooms[i].name, (int)filteredRooms[i].customProperties["level"] - modeSelectionTextures.Length, filteredRooms[i].playerCount, true);
      }

      if (filter == -1)
      {
        for (int j = 0; j < newModeTextures.Length - 1; j++)
        {
          if (i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 18.5f)
            DrawNewModeRoom(i, randomRoomNames[j], j
                            , 0, false);
          i++;
        }
      }
      else
      {
        if (i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f > roomScroll.y && i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 18.5f)
          DrawNewModeRoom(i, randomRoomNames[filter - modeSelectionTextures.Length], filter - modeSelectionTextures.Length
                          , 0, false);
        i++;
      }
      GUI.EndScrollView();

      filterScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 8, DGUI.GridHeight * 14), filterScroll, new Rect(DGUI.GridWidth * 31, 4.5f * DGUI.GridHeight, DGUI.GridWidth * 7, DGUI.GridHeight * 4 * newModeTextures.Length), GUIStyle.none, GUIStyle.none);
      GUI.skin.button.fontSize = DGUI.FontSizeLarge;
      GUI.Box(new Rect(DGUI.GridWidth * 31, DGUI.GridHeight * 4.75f, DGUI.GridWidth * 8, DGUI.GridHeight * 4 * newModeTextures.Length), string.Empty, skin.customStyles[1]);
      for (int k = 0; k < newModeTextures.Length; k++)
      {
        levelSelectionTexture = new Rect(DGUI.GridWidth * 32, DGUI.GridHeight * k * 4 + DGUI.GridHeight * 5, DGUI.SquareWidth * 3.4f, DGUI.GridHeight * 3.4f);
        levelSelectionButton = levelSelectionTexture;
        GUI.DrawTexture(levelSelectionTexture, newModeTextures[k]);
        if (GUI.Button(levelSelectionButton, string.Empty, skin.customStyles[2]))
        {
          // Filter values are stored room levels. k = 0 gives -1 (all), and any other k gives k -
          // 1 + modeSelectionTextures.Length. Example with 6 mode textures: k = 2 gives 7.
          filter = (k == 0) ? k -1 : k - 1 + modeSelectionTextures.Length;
          roomScroll = Vector2.zero;
        }
      }
      GUI.EndScrollView();

      GUI.Box(new Rect(0, 0, Screen.width, DGUI.GridHeight * 5), string.Empty, skin.customStyles[0]);
      GUI.Label(new Rect(DGUI.GridWidth * 7, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 8, DGUI.GridHeight * 1.5f), "Room Name");
      GUI.skin.label.alignment = TextAnchor.MiddleCenter;
      GUI.Label(new Rect(DGUI.GridWidth * 18, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 4, DGUI.GridHeight * 1.5f), "Players");
      GUI.Label(new Rect(DGUI.GridWidth * 30, DGUI.GridHeight * 3.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), "Filter By");

      GUI.skin.label.alignment = TextAnchor.MiddleRight;
      GUI.Label(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * .1f, DGUI.GridWidth * 10, DGUI.GridHeight * 2), playerName);

      GUI.skin.label.alignment = TextAnchor.MiddleLeft;
      GUI.DrawTexture(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 2, DGUI.GridWidth * 12, DGUI.GridHeight * 1), progressBarBg);
      GUI.DrawTexture(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 2, DGUI.GridWidth * 12 * Utility.CurrentXPLevelUpRatio(experiencePoints), DGUI.GridHeight * 1), progressBar);
  
      GUI.skin.label.alignment = TextAnchor.MiddleCenter;
      GUI.Label(new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 2.1f, DGUI.GridWidth * 12, DGUI.GridHeight * 1), "Level XP");
      
      GUI.DrawTexture(new Rect(DGUI.GridWidth * 35.5f, DGUI.GridHeight * 0.3f, DGUI.GridHeight * 2.8f, DGUI.GridHeight * 2.8f), levelBg);
      GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
      GUI.Label(new Rect(DGUI.GridWidth * 35.5f, DGUI.GridHeight * 0.3f, DGUI.GridHeight * 2.8f, DGUI.GridHeight * 2.8f), Utility.XPToLevel(experiencePoints).ToString());

      GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
      GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
      GUI.skin.label.alignment = TextAnchor.MiddleLeft;
      if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
      {
        menuState = MenuState.ModeSelection;
      }
      if (GUI.Button(new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 1, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "RANDOM JOIN"))
      {
        menuState = MenuState.Connecting;
        if (filteredJoinableRooms.Length > 0)
        {
          PhotonNetwork.JoinRoom(filteredJoinableRooms[UnityEngine.Random.Range(0, filteredJoinableRooms.Length)].name);
        }
        else
        {
          Hashtable roomData = new Hashtable();
          roomData.Add("full", 0);
          // Picks a stored level from levelTextures.Length - 1 up to, but not including,
          // levelTextures.Length - 1 + newModeTextures.Length - 1. Example with 7 and 4 textures:
          // 6, 7 or 8.
          int level = UnityEngine.Random.Range(levelTextures.Length - 1, levelTextures.Length - 1 + newModeTextures.Length - 1);
          roomData.Add("level", level);
          PlayerPrefs.SetInt("LevelToBeLoaded", level);
          RoomOptions ro = new RoomOptions();
          ro.customRoomProperties = roomData;
          ro.cleanupCacheOnLeave = false;
          ro.maxPlayers = 12;
          ro.isOpen = true;
          ro.isVisible = false;
          ro.customRoomPropertiesForLobby = new string[] { "level", "wave" };
          PhotonNetwork.CreateRoom(Utility.RandomRoomName(), ro , TypedLobby.Default );
        }
      }
    }
  }

  /// <summary>
  /// Full-screen panel with the comingSoon image and a BACK button to the main menu.
  /// </summary>
  void GUICounter()
  {
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.customStyles[1]);
    GUI.DrawTexture(new Rect((Screen.width - DGUI.GridHeight * 20) / 2, DGUI.GridHeight * .5f, DGUI.GridHeight * 20, DGUI.GridHeight * 17), comingSoon);

    if (GUI.Button(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 5, DGUI.GridHeight * 2), "BACK"))
    {
      menuState = MenuState.Menu;
    }
  }

  /// <summary>
  /// Shows lobby-wide counts and six mode tiles in a horizontally scrolling strip. Clicking a tile
  /// joins that mode's typed lobby and shows FetchingRoomList until OnJoinedLobby moves on.
  /// </summary>
  void GUIModeSelection()
  {
    GUI.skin.label.alignment = TextAnchor.UpperCenter;
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 1, DGUI.GridWidth * 36, DGUI.GridHeight * 18), string.Empty);

    // Until Photon reports being inside a lobby, only a connecting message is drawn.
    if (!PhotonNetwork.insideLobby)
    {
      GUI.skin.label.alignment = TextAnchor.MiddleCenter;
      GUI.Label(new Rect(DGUI.GridWidth * 10, DGUI.GridHeight * 2, DGUI.GridWidth * 20, DGUI.GridHeight * 16), "CONNECTING TO MASTER SERVER...");
    }
    else
    {
      GUI.skin.label.alignment = TextAnchor.LowerCenter;
      GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
      GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 2, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "PLAYERS IN LOBBY");
      GUI.Label(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 2, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "NUMBER OF ROOMS");
      GUI.Label(new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 2, DGUI.GridWidth * 10, DGUI.GridHeight * 2), "PLAYERS IN GAME");

      GUI.skin.label.alignment = TextAnchor.UpperCenter;
      GUI.skin.label.fontSize = DGUI.FontSize3XLarge;

      GUI.Box(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), string.Empty, skin.customStyles[1]);
      GUI.Box(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), string.Empty, skin.customStyles[1]);
      GUI.Box(new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 4, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), string.Empty, skin.customStyles[1]);
      GUI.Label(new Rect(DGUI.GridWidth * 4, DGUI.GridHeight * 4.25f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), PhotonNetwork.countOfPlayersOnMaster.ToString());
      GUI.Label(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 4.25f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), PhotonNetwork.countOfRooms.ToString());
      GUI.Label(new Rect(DGUI.GridWidth * 26, DGUI.GridHeight * 4.25f, DGUI.GridWidth * 10, DGUI.GridHeight * 1.5f), PhotonNetwork.countOfPlayersInRooms.ToString());
      GUI.skin.label.alignment = TextAnchor.MiddleCenter;
      GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

      // The viewport is 30 grid columns wide over 89 columns of content, with tiles every 15
      // columns from 5 to 80.
      modeScroll = GUI.BeginScrollView(DGUI.Rect(5f, 6.5f, 30f, 9f, DGUI.HAlign.LEFT), modeScroll, DGUI.Rect(5f, 6.5f, 89f, 9f, DGUI.HAlign.LEFT), GUIStyle.none, GUIStyle.none);
      modeScrollMag = modeScrollSpeed.magnitude;
      modeSelectionTexture = new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 6.5f, DGUI.GridWidth * 14, DGUI.GridWidth * 13 * 3 / 4);
      GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[0]);
      // isModeScrolling keeps a drag that ends over a tile from also counting as a click.
      if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
      {
        PhotonNetwork.JoinLobby(new TypedLobby(GameMode.Survival.ToString(), LobbyType.Default));
        PlayerPrefs.SetInt("GameMode", (int)GameMode.Survival);
        menuState = MenuState.FetchingRoomList;
        gameMode = GameMode.Survival;
        filter = -1;
      }
      modeSelectionTexture = new Rect(DGUI.GridWidth * 20, DGUI.GridHeight * 6.5f, DGUI.GridWidth * 14, DGUI.GridWidth * 13 * 3 / 4);
      GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[1]);
      if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
      {
        PhotonNetwork.JoinLobby(new TypedLobby(GameMode.Deathmatch.ToString(), LobbyType.Default));
        PlayerPrefs.SetInt("GameMode", (int)GameMode.Deathmatch);
        menuState = MenuState.FetchingRoomList;
        gameMode = GameMode.Deathmatch;
        filter = -1;
      }
      modeSelectionTexture = new Rect(DGUI.GridWidth * 35, DGUI.GridHeight * 6.5f, DGUI.GridWidth * 14, DGUI.GridWidth * 13 * 3 / 4);
      GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[2]);
      if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
      {
        PhotonNetwork.JoinLobby(new TypedLobby(GameMode.TeamDeathmatch.ToString(), LobbyType.Default));
        PlayerPrefs.SetInt("GameMode", (int)GameMode.TeamDeathmatch);
        menuState = MenuState.FetchingRoomList;
        gameMode = GameMode.TeamDeathmatch;
        filter = -1;
      }
      modeSelectionTexture = new Rect(DGUI.GridWidth * 50, DGUI.GridHeight * 6.5f, DGUI.GridWidth * 14, DGUI.GridWidth * 13 * 3 / 4);
      GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[3]);
      if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
      {
        PhotonNetwork.JoinLobby(new TypedLobby(GameMode.CaptureTheFlag.ToString(), LobbyType.Default));
        PlayerPrefs.SetInt("GameMode", (int)GameMode.CaptureTheFlag);
        menuState = MenuState.FetchingRoomList;
        gameMode = GameMode.CaptureTheFlag;
        filter = -1;
      }
      modeSelectionTexture = new Rect(DGUI.GridWidth * 65, DGUI.GridHeight * 6.5f, DGUI.GridWidth * 14, DGUI.GridWidth * 13 * 3 / 4);
      GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[4]);
      if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
      {
        PhotonNetwork.JoinLobby(new TypedLobby(GameMode.ZombieInfection.ToString(), LobbyType.Default));
        PlayerPrefs.SetInt("GameMode", (int)GameMode.ZombieInfection);
        menuState = MenuState.FetchingRoomList;
        gameMode = GameMode.ZombieInfection;
        filter = -1;
      }
      modeSelectionTexture = new Rect(DGUI.GridWidth * 80, DGUI.GridHeight * 6.5f, DGUI.GridWidth * 14, DGUI.GridWidth * 13 * 3 / 4);
      GUI.DrawTexture(modeSelectionTexture, modeSelectionTextures[5]);
      if (!isModeScrolling && GUI.Button(modeSelectionTexture, string.Empty, skin.customStyles[2]))
      {
        PhotonNetwork.JoinLobby(new TypedLobby("HostageRandomescue", LobbyType.Default));
        PlayerPrefs.SetInt("GameMode", (int)GameMode.HostageRescue);
        menuState = MenuState.FetchingRoomList;
        gameMode = GameMode.HostageRescue;

        filter = -1;
      }
      GUI.EndScrollView();

      // BACK sets isDisconnecting before disconnecting, so the disconnect callback leaves the main
      // menu in place.
      if (DGUI.Button(20f, 16f, 8f, 2f, "BACK", DGUI.HAlign.CENTER))
      {
        ToggleDisableObjects(true);
        menuState = MenuState.Menu;
        isDisconnecting = true;
        PhotonNetwork.Disconnect();
      }

      GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
      GUI.color = Color.white;
      // The ">>" hint blinks: it is shown during the first half of each second.
      if ((Time.time % 1.0f) < 0.5f) DGUI.Label(35f, 12.5f, 2f, 2f, ">>", DGUI.HAlign.LEFT);
    }
  }

  void GUIConnectionFail()
  {
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
    GUI.Label(new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16), "CONNECTION FAILED. PLEASE CHECK YOUR INTERNET CONNECTION AND TRY AGAIN.");
    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    if (GUI.Button(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 15, DGUI.GridWidth * 6, DGUI.GridHeight * 2), "BACK"))
    {
      // Shows the background objects again that the multiplayer screens hid.
      ToggleDisableObjects(true);   
      menuState = MenuState.Menu;
    }
  }
  
  void GUIServerIssues()
  {
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
    GUI.Label(new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16), "CONNECTION FAILED. SERVER MIGHT BE HAVING ISSUES. TRY AGAIN IN A FEW MINUTES.");
    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    if (GUI.Button(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 15, DGUI.GridWidth * 6, DGUI.GridHeight * 2), "BACK"))
    {
      // Retry joins the lobby remembered by OnJoinedLobby again and shows the fetching screen
      // until OnJoinedLobby fires.
      menuState = MenuState.FetchingRoomList;
      PhotonNetwork.JoinLobby(joinedLobby);
    }
  }

  void GUIJoinFail()
  {
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
    GUI.Label(new Rect(DGUI.GridWidth * 5, DGUI.GridHeight * 2, DGUI.GridWidth * 30, DGUI.GridHeight * 16), "ROOM IS FULL OR CLOSED. PLEASE TRY ANOTHER ROOM.");
    GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
    if (GUI.Button(new Rect(DGUI.GridWidth * 17, DGUI.GridHeight * 15, DGUI.GridWidth * 6, DGUI.GridHeight * 2), "OK"))
    {
      // Same retry path as the server-issues screen.
      menuState = MenuState.FetchingRoomList;
      PhotonNetwork.JoinLobby(joinedLobby);
    }
  }

  void GUIConnecting()
  {
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
    GUI.Label(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), "CONNECTING...");
  }

  void GUIFetchingRoomList()
  {
    GUI.skin.label.fontSize = DGUI.FontSize4XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Box(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), string.Empty);
    GUI.Label(new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 2, DGUI.GridWidth * 36, DGUI.GridHeight * 16), "FETCHING ROOM LIST...");
  }

  void GUIJoystickSetup()
  {
    GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    // Only draws the prompts; Update captures the presses. The button reads Cancel until Complete
    // and OK after it. Either way it resets the sequence to Fire and returns to Options, and
    // bindings already saved stay saved.
    switch (joystickSetupState)
    {
      case JoystickSetupState.Fire:
        GUI.Label(joystickDirectionsLabel, "Press a button for\n\nFIRE");
        joystickSetupbuttonText = "Cancel";
        break;
      case JoystickSetupState.Reload:
        GUI.Label(joystickDirectionsLabel, "Press a button for\n\nRELOAD");
        joystickSetupbuttonText = "Cancel";
        break;
      case JoystickSetupState.Switch:
        GUI.Label(joystickDirectionsLabel, "Press a button for\n\nSWITCH WEAPONS");
        joystickSetupbuttonText = "Cancel";
        break;
      case JoystickSetupState.Repair:
        GUI.Label(joystickDirectionsLabel, "Press a button for\n\nREPAIR");
        joystickSetupbuttonText = "Cancel";
        break;
      case JoystickSetupState.Escape:
        GUI.Label(joystickDirectionsLabel, "Press a button for\n\nESCAPE");
        joystickSetupbuttonText = "Cancel";
        break;
      case JoystickSetupState.Complete:
        GUI.Label(joystickDirectionsLabel, "Joystick setup has been completed.\nPress OK to go back.");
        joystickSetupbuttonText = "OK";
        break;
    }

    if (GUI.Button(new Rect(DGUI.GridWidth * 16, DGUI.GridHeight * 16, DGUI.GridWidth * 8, DGUI.GridHeight * 2), joystickSetupbuttonText))
    {
      joystickSetupState = JoystickSetupState.Fire;
      menuState = MenuState.Options;
    }
  }

  /// <summary>
  /// Polls joystick buttons 0 to 19 and returns the lowest number pressed this frame, or -1.
  /// Input.GetKeyDown with a string throws ArgumentException for a key name Unity does not know,
  /// and the empty catch skips that button.
  /// </summary>
  int GetPressedButton()
  {
    for (int i = 0; i < 20; i++)
    {
      try
      {
        if (Input.GetKeyDown("joystick button " + i)) return i;
      }
      catch
      {

      }
    }
    return -1;
  }

  /// <summary>
  /// Draws one survival room row at row index i, spaced 3 grid rows apart, for a real room (isJoin
  /// true) or a placeholder (isJoin false). level is a survival level index, and its picture is
  /// levelTextures[level + 1].
  /// </summary>
  void DrawRoom(int i, string roomName, int level, int wave, int playerCount, bool isJoin)
  {
    GUI.Box(new Rect(DGUI.GridWidth, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f, DGUI.GridWidth * 30, DGUI.GridHeight * 2.75f), string.Empty, skin.customStyles[1]);
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
    GUI.DrawTexture(new Rect(DGUI.GridWidth * 2, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.SquareWidth * 2.5f, DGUI.GridHeight * 2.5f), levelTextures[level + 1]);
    GUI.skin.label.alignment = TextAnchor.MiddleLeft;
    GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
    GUI.Label(new Rect(DGUI.GridWidth * 7.5f, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 8, DGUI.GridHeight * 2.5f), roomName);
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Label(new Rect(DGUI.GridWidth * 14, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 4, DGUI.GridHeight * 2.5f), wave.ToString());
    // The player count is shown out of a fixed 4.
    GUI.Label(new Rect(DGUI.GridWidth * 18, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 4, DGUI.GridHeight * 2.5f), playerCount + "/" + 4);
    GUI.skin.label.alignment = TextAnchor.MiddleLeft;
    // A room whose wave is above the player's XP level gets a disabled "Low XP" button. Example:
    // at XP level 3, a wave 5 room cannot be entered.
    if (wave > Utility.XPToLevel(experiencePoints))
    {
      GUI.enabled = false;
      GUI.Button(new Rect(DGUI.GridWidth * 23, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 7, DGUI.GridHeight * 2), "Low XP");
      GUI.enabled = true;
    }
    else
    {
      // The label and style depend on playerCount, not on isJoin: a room with players says Join,
      // and an empty one says Create.
      bool join = playerCount > 0;
      skin.customStyles[5].fontSize = DGUI.FontSizeXXLarge;
      // A full room disables only this button. GUI.enabled is set back to true afterwards so later
      // controls stay active.
      if (playerCount >= 4) GUI.enabled = false;
      if (GUI.Button(new Rect(DGUI.GridWidth * 23, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 7, DGUI.GridHeight * 2), join ? "Join" : "Create", join ? skin.customStyles[5] : skin.button))
      {
        menuState = MenuState.Connecting;
        if (!isJoin)
        {
          Hashtable roomData = new Hashtable();
          roomData.Add("full", 0);
          roomData.Add("wave", wave);
          roomData.Add("level", level);
          RoomOptions ro = new RoomOptions();
          ro.customRoomProperties = roomData;
          ro.cleanupCacheOnLeave = false;
          ro.maxPlayers = 4;
          ro.isOpen = true;
          ro.isVisible = false;
          ro.customRoomPropertiesForLobby = new string[] { "level", "wave" };
          PhotonNetwork.CreateRoom(roomName, ro, TypedLobby.Default );
          // A fresh name replaces the one just used, so the next placeholder row for this level
          // does not offer the same name again.
          randomRoomNames[level] = Utility.RandomRoomName();
        }
        else
        {
          PhotonNetwork.JoinRoom(roomName);
        }
        // LevelToBeLoaded is set for both create and join.
        PlayerPrefs.SetInt("LevelToBeLoaded", level);
      }
      GUI.enabled = true;
    }
  }

  /// <summary>
  /// Row for the non-survival modes. level is a map index from 0, and the stored room level adds
  /// levelTextures.Length - 1. Example with 7 level textures: map 1 is stored as 7.
  /// </summary>
  void DrawNewModeRoom(int i, string roomName, int level, int playerCount, bool isJoin)
  {
    GUI.Box(new Rect(DGUI.GridWidth, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.125f, DGUI.GridWidth * 30, DGUI.GridHeight * 2.75f), string.Empty, skin.customStyles[1]);
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
    GUI.DrawTexture(new Rect(DGUI.GridWidth * 2, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.SquareWidth * 2.5f, DGUI.GridHeight * 2.5f), newModeTextures[level + 1]);
    GUI.skin.label.alignment = TextAnchor.MiddleLeft;
    GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
    GUI.Label(new Rect(DGUI.GridWidth * 7, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 8, DGUI.GridHeight * 2.5f), roomName);
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Label(new Rect(DGUI.GridWidth * 18, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 4, DGUI.GridHeight * 2.5f), playerCount + "/" + 12);
    GUI.skin.label.alignment = TextAnchor.MiddleLeft;
    bool join = playerCount > 0;
    skin.customStyles[5].fontSize = DGUI.FontSizeXXLarge;
    // Rows at 12 or more players draw a disabled button. The enable flag is restored below.
    if (playerCount >= 12) GUI.enabled = false;
    if (GUI.Button(new Rect(DGUI.GridWidth * 23, i * DGUI.GridHeight * 3 + DGUI.GridHeight * 5.5f, DGUI.GridWidth * 7, DGUI.GridHeight * 2), join ? "Join" : "Create", join ? skin.customStyles[5] : skin.button))
    {
      menuState = MenuState.Connecting;
      if (!isJoin)
      {
        Hashtable roomData = new Hashtable();
        roomData.Add("full", 0);
        roomData.Add("level", level + levelTextures.Length - 1);
        RoomOptions ro = new RoomOptions();
        ro.customRoomProperties = roomData;
        ro.cleanupCacheOnLeave = false;
        ro.maxPlayers = 12;
        ro.isOpen = true;
        ro.isVisible = false;
        ro.customRoomPropertiesForLobby = new string[] { "level", "wave" };
        PhotonNetwork.CreateRoom(roomName, ro, TypedLobby.Default );
        randomRoomNames[level] = Utility.RandomRoomName();
      }
      else
      {
        PhotonNetwork.JoinRoom(roomName);
      }
      PlayerPrefs.SetInt("LevelToBeLoaded", level + levelTextures.Length - 1);
    }
    GUI.enabled = true;
  }

  /// <summary>
  /// Time.time limits this to one rebuild every 0.25 seconds, and the arrays from the last rebuild
  /// are reused in between. Rooms that match the filter and have a free slot go to filteredRooms.
  /// In Survival only those whose wave is at most the XP level also go to filteredJoinableRooms; in
  /// other modes every one does.
  /// </summary>
  void FilterRooms()
  {
    if (Time.time > lastFilterUpdate + 0.25f)
    {
      lastFilterUpdate = Time.time;
      List<RoomInfo> tempFilteredRooms = new List<RoomInfo>();
      List<RoomInfo> tempFilteredJoinableRooms = new List<RoomInfo>();
      for (int i = 0; i < rooms.Length; i++)
      {
        // filter -1 accepts every room. Otherwise the room's level property must equal filter, and
        // the int cast throws if that property is missing or not an int.
        if (filter == -1 || (filter > -1 && ((int)rooms[i].customProperties["level"] == filter)))
        {
          if (rooms[i].maxPlayers > rooms[i].playerCount)
          {
            tempFilteredRooms.Add(rooms[i]);
            if (gameMode == GameMode.Survival && (int)rooms[i].customProperties["wave"] <= Utility.XPToLevel(experiencePoints))
            {
              tempFilteredJoinableRooms.Add(rooms[i]);
            }
            else
            {
              if (gameMode != GameMode.Survival)
              {
                tempFilteredJoinableRooms.Add(rooms[i]);
              }
            }
          }
        }
      }
      filteredRooms = tempFilteredRooms.ToArray();
      filteredJoinableRooms = tempFilteredJoinableRooms.ToArray();
    }
  }

  public void ToggleDisableObjects(bool isOn)
  {
    // Each object in disableObjects is shown or hidden together.
    for (int i = 0; i < disableObjects.Length; i++) disableObjects[i].SetActive(isOn);
  }

  /// <summary>
  /// Takes a final speed sample, zeroes the released area's timer so its momentum decays from full
  /// speed, then ends the drag.
  /// </summary>
  void OnTouchUp()
  {
    OnTouch(); // for last speed update
    if (scrollType == ScrollType.Filters) filterLerpTimer = 0f;
    if (scrollType == ScrollType.Rooms) roomLerpTimer = 0f;
    if (scrollType == ScrollType.Buy) buyLerpTimer = 0f;
    if (scrollType == ScrollType.Mode) modeLerpTimer = 0f;
    scrollType = ScrollType.None;
  }

  /// <summary>
  /// Chooses which area the new touch scrolls. In Buy and ModeSelection it is the whole screen. On
  /// the multiplayer level list it is the room list or the filter column, by position. Anywhere
  /// else it is none. Also clears isModeScrolling so the mode buttons respond again.
  /// </summary>
  void OnTouchDown()
  {
    isModeScrolling = false;
    prevMousePosition = Input.mousePosition;
    if (menuState == MenuState.Buy) scrollType = ScrollType.Buy;
    else if (menuState == MenuState.MultiPlayLevelSelection)
    {
      Rect roomRect = new Rect(0, 4 * DGUI.GridHeight, DGUI.GridWidth * 31, DGUI.GridHeight * 14);
      Rect filterRect = new Rect(DGUI.GridWidth * 31, 4 * DGUI.GridHeight, DGUI.GridWidth * 9, DGUI.GridHeight * 14);
      if (InputControl.IsInRect(Input.mousePosition, roomRect))
      {
        scrollType = ScrollType.Rooms;
      }
      else if (InputControl.IsInRect(Input.mousePosition, filterRect))
      {
        scrollType = ScrollType.Filters;
      }
      else
      {
        scrollType = ScrollType.None;
      }
    }
    else if (menuState == MenuState.ModeSelection)
    {
      scrollType = ScrollType.Mode;
    }
  }

  /// <summary>
  /// Measures the pointer movement since the previous frame and stores the resulting speed as the
  /// live speed of the dragged area.
  /// </summary>
  void OnTouch()
  {
    deltaPosition = Input.mousePosition - prevMousePosition;
    switch (scrollType)
    {
      case ScrollType.Filters:
        lastFilterScrollSpeed = ScrollSpeed();
        break;
      case ScrollType.Rooms:
        lastRoomScrollSpeed = ScrollSpeed();
        break;
      case ScrollType.Buy:
        lastBuyScrollSpeed = ScrollSpeed();
        break;
      case ScrollType.Mode:
        lastModeScrollSpeed = ScrollSpeed();
        break;
    }
    if (scrollType == ScrollType.Mode)
    {
      // The squared pixel movement is compared with 2% of the screen width. Example: a width of
      // 1000 gives 20, so moving more than about 4.5 pixels in one frame counts as scrolling.
      if (deltaPosition.sqrMagnitude > (0.02f * Screen.width))
      {
        isModeScrolling = true;
      }
    }
    prevMousePosition = Input.mousePosition;
  }

  /// <summary>
  /// Converts this frame's drag into scroll units: the direction, times the distance as a fraction
  /// of the screen diagonal, divided by the frame time (at least 0.05 s), times 75. X is negated so
  /// content follows the finger sideways. Y is kept because mouse Y grows upward while GUI Y grows
  /// downward. Example: a delta of (30, 40) on 1600x1200 at 0.016 s gives 50/2000 = 0.025, then /
  /// 0.05 * 75 = 37.5, so the result is (-22.5, 30).
  /// </summary>
  Vector2 ScrollSpeed()
  {
    Vector2 moveSpeed = deltaPosition.normalized * (deltaPosition.magnitude / new Vector2(Screen.width, Screen.height).magnitude) / Mathf.Max(Time.deltaTime, 0.05f) * 75;
    return new Vector2(-moveSpeed.x, moveSpeed.y);
  }

  /// <summary>
  /// Closes and hides the current room when it is full, and otherwise opens and shows it. Outside a
  /// room it does nothing.
  /// </summary>
  void ToggleRoom()
  {
    if (PhotonNetwork.room != null)
    {
      if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
      {
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;
      }
      else
      {
        PhotonNetwork.room.open = true;
        PhotonNetwork.room.visible = true;
      }
    }
  }

  public void LevelUp()
  {
    // Adds the increment from Utility.LevelUp and saves the new total at once.
    this.experiencePoints += Utility.LevelUp(experiencePoints);
    PlayerPrefs.SetInt("ExperiencePoints", experiencePoints);
  }

  void SetOutfit(int i)
  {
    // Replaces the preview model's main material, so i must be a valid outfits index.
    swat.GetComponent<SkinnedMeshRenderer>().material = outfits[i];
  }

  void SetFlag(int f)
  {
    // Sets the texture offset of the preview model's second material to the value
    // Utility.GetFlagOffset returns for f.
    swat.GetComponent<SkinnedMeshRenderer>().materials[1].SetTextureOffset("_MainTex", Utility.GetFlagOffset(f));
  }

  /// <summary>
  /// On pause without isAdShown, the connection is dropped at once. With it, Photon's message queue
  /// is held and a watchdog disconnects after 45 seconds. On resume after an ad, the flag is
  /// cleared, the queue restarts and the watchdog is aborted.
  /// </summary>
  void OnApplicationPause(bool pause)
  {
    if (pause)
    {
      if (!isAdShown)
      {
        if(PhotonNetwork.connected) PhotonNetwork.Disconnect();
      }
      else
      {
        PhotonNetwork.isMessageQueueRunning = false;
        StartWatchDogThread();
      }
    }
    else
    {
      if (isAdShown)
      {
        isAdShown = false;
        PhotonNetwork.isMessageQueueRunning = true;
        AbortWatchDogThread();
      }
    }
  }

  /// <summary>
  /// When focus returns, the saved music and sound prefs are applied again, with 0 meaning off.
  /// Sound sources are only muted here, not restarted.
  /// </summary>
  void OnApplicationFocus(bool focus)
  {
    if (focus)
    {
      if (PlayerPrefs.GetInt("IsMusicOn") == 0) musicAS.Pause();
      else musicAS.Play();
      for (int i = 0; i < zombieAS.Length; i++)
      {
        if (PlayerPrefs.GetInt("IsSoundOn") == 0)
        {
          zombieAS[i].volume = 0;
          zombieAS[i].Pause();
        }
      }
      
    }
  }

  void StartWatchDogThread()
  {
    watchDogThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.WatchDogLoop));
    // A background thread does not keep the process running.
    watchDogThread.IsBackground = true;
    watchDogThread.Start();
  }

  void AbortWatchDogThread()
  {
    if (watchDogThread != null)
    {
      // Abort raises ThreadAbortException inside WatchDogLoop, where the catch logs it. A resume
      // within 45 seconds therefore skips the disconnect.
      watchDogThread.Abort();
      watchDogThread = null;
    }
  }

  void WatchDogLoop()
  {
    try
    {
      // After 45 seconds of pause, the message queue is restarted and the connection closed.
      System.Threading.Thread.Sleep(45000);
      PhotonNetwork.isMessageQueueRunning = true;
      PhotonNetwork.Disconnect();
      Debug.Log ("Photon Disconnected Due To Background Inactivity");
    }
    catch
    {
      Debug.Log ("Background Thread Abort");
    }
  }

  void OnConnectedToPhoton()
  {
    // The network name is trimmed, cut to 20 characters, and wrapped in "## " and " ##" when
    // shorter than 7. Example: "Bob" becomes "## Bob ##".
    string validName = playerName.Trim();
    validName = validName.Substring(0, Mathf.Min(validName.Length, 20));
    if (validName.Length < 7) validName = "## " + validName + " ##";
    PhotonNetwork.player.name = validName;
    PhotonNetwork.sendRate = 12;
    PhotonNetwork.sendRateOnSerialize = 10;
  }

  /// <summary>
  /// Joining the default lobby opens mode selection. A typed lobby is remembered for retries, and
  /// any typed lobby except MultiPlayLobby is a mode lobby that opens the room list.
  /// </summary>
  void OnJoinedLobby()
  {
    if (!PhotonNetwork.lobby.IsDefault)
    {
      joinedLobby = PhotonNetwork.lobby;
      if (PhotonNetwork.lobby.Name != "MultiPlayLobby")
      {
        menuState = MenuState.MultiPlayLevelSelection;
      }
    }
    else
    {
      menuState = MenuState.ModeSelection;
    }
  }

  /// <summary>
  /// The room's open and visible state is updated first. Then Photon's message queue is held before
  /// the loading scene is opened, so incoming messages wait until the new scene exists.
  /// </summary>
  void OnJoinedRoom()
  {
    PhotonNetwork.isMessageQueueRunning = false;
    ToggleRoom();
    Application.LoadLevel("loading");
  }

  void OnCreatedRoom()
  {
  }

  void OnReceivedRoomListUpdate()
  {
    // Replaces rooms; FilterRooms picks up the change at its next rebuild.
    rooms = PhotonNetwork.GetRoomList();
  }

  void OnFailedToConnectToPhoton(object parameters)
  {
    Debug.Log ("Connection Failed");
    menuState = MenuState.ConnectionFail;
  }

  /// <summary>
  /// An unrequested disconnect shows ConnectionFail, while a requested one keeps the current
  /// screen.
  /// </summary>
  void OnDisconnectedFromPhoton()
  {
    ToggleRoom();
    if (!isDisconnecting)
    {
      menuState = MenuState.ConnectionFail;
    }
  }

  void OnPhotonCreateRoomFailed()
  {
    Debug.Log ("Create Room Failed");
    // A failed create shares the JoinFail screen with a failed join.
    menuState = MenuState.JoinFail;
  }

  void OnPhotonJoinRoomFailed()
  {
    Debug.Log ("Join Room Failed");
    menuState = MenuState.JoinFail;
  }

  void OnConnectionFail()
  {
    Debug.Log ("Connection Failed");
    menuState = MenuState.ConnectionFail;
  }

  void OnLeftRoom()
  {
    ToggleRoom();
  }

  //Easy GUI
  bool GUIButton(float x, float y, float width, float height, string text, HAlign halign = HAlign.CENTER, VAlign valign = VAlign.CENTER, float minX = 10, float minY = 10, float maxX = 1000, float maxY = 1000)
  {
    float screenWidth = Screen.width;
    float screenHeight = Screen.height;
    // Positions and sizes are percentages of the screen. Width 20 on a 1000-pixel screen gives 200
    // pixels, clamped between minX and maxX.
    float buttonWidth = Mathf.Clamp(screenWidth * width / 100, minX, maxX);
    float buttonHeight = Mathf.Clamp(screenHeight * height / 100, minY, maxY);
    // Alignment shifts the rect by the size times (n/2 - 0.5), where n is the enum's integer
    // value. n = 0 centres the button on the anchor, 1 puts its edge at the anchor, and 2 puts its
    // edge half a size past it.
    float screenX = x * screenWidth / 100 + buttonWidth * ((int)halign / 2f - 0.5f);
    float screenY = y * screenHeight / 100 + buttonHeight * ((int)valign / 2f - 0.5f);
    // Font size is the smaller side divided by 1.2, clamped to 8 to 90. Example: 200 by 60 gives
    // 50.
    GUI.skin.button.fontSize = Mathf.Clamp((int)Mathf.Min(buttonWidth / 1.2f, buttonHeight / 1.2f), 8, 90);
    return GUI.Button(new Rect(screenX, screenY, buttonWidth, buttonHeight), text);
  }

  //Easy GUI
  bool GUIButton(float x, float y, float width, float height, Texture image, HAlign halign = HAlign.CENTER, VAlign valign = VAlign.CENTER, float minX = 10, float minY = 10, float maxX = 1000, float maxY = 1000)
  {
    // Same geometry for an image button, without changing the font size.
    float screenWidth = Screen.width;
    float screenHeight = Screen.height;
    float buttonWidth = Mathf.Clamp(screenWidth * width / 100, minX, maxX);
    float buttonHeight = Mathf.Clamp(screenHeight * height / 100, minY, maxY);
    float screenX = x * screenWidth / 100 + buttonWidth * ((int)halign / 2f - 0.5f);
    float screenY = y * screenHeight / 100 + buttonHeight * ((int)valign / 2f - 0.5f);
    return GUI.Button(new Rect(screenX, screenY, buttonWidth, buttonHeight), image);
  }
}
