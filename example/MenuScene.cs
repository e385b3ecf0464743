// The menu scene as the engine would load it: its objects, their components and the inspector's wiring.
// The art is blank placeholders named after their field.
using System.Linq;
using UnityEngine;

public static class MenuScene
{
  /// <summary>
  /// Components added here do not wake yet, because the Unload before every call to Load leaves
  /// Engine.awake false; Engine.Wake at the end then runs each Awake once all the fields below are
  /// set.
  /// </summary>
  public static void Load()
  {
    GameObject menu = new GameObject("Menu");
    GameObject music = new GameObject("Music");
    GameObject zombie = new GameObject("Zombie");
    GameObject light = new GameObject("Light");
    GameObject swat = new GameObject("Swat");

    MenuManager menuManager = menu.AddComponent<MenuManager>();
    // MenuShopManager's Awake registers it with the GUIDrawer on this same object, which calls its
    // OnDGUI on each OnGUI.
    menuManager.menuShopManager = menu.AddComponent<MenuShopManager>();
    menu.AddComponent<GUIDrawer>();
    menuManager.adnetad = menu.AddComponent<AdNetAds>();
    menuManager.skin = new GUISkin { name = "skin", customStyles = Enumerable.Range(0, 6).Select(i => new GUIStyle()).ToArray() };
    menuManager.comingSoon = Texture("comingSoon");
    menuManager.optionsIcon = Texture("options");
    menuManager.shopIcon = Texture("shop");
    menuManager.editIcon = Texture("edit");
    menuManager.infoIcon = Texture("info");
    menuManager.progressBar = Texture("progressBar");
    menuManager.progressBarBg = Texture("progressBarBg");
    menuManager.logo = Texture("logo");
    menuManager.levelBg = Texture("levelBg");
    // One blank texture per GameMode name, in enum order, so index 3 is the CaptureTheFlag tile.
    menuManager.modeSelectionTextures = System.Enum.GetNames(typeof(GameMode)).Select(Texture).ToArray();
    menuManager.levelTextures = new[] { "all", "level1", "level2", "level3", "level4", "level5", "level6" }.Select(Texture).ToArray();
    menuManager.newModeTextures = new[] { "all", "map1", "map2", "map3" }.Select(Texture).ToArray();
    // Four outfits; the shop sells indices 1 to 3 as OUTFIT 1 to OUTFIT 3, and outfit 0 is free.
    menuManager.outfits = Enumerable.Range(0, 4).Select(i => new Material { name = "outfit" + i }).ToArray();

    menuManager.musicAS = music.AddComponent<AudioSource>();
    menuManager.musicAS.clip = new AudioClip { name = "music" };

    zombie.AddComponent<Animator>();
    // Zombie carries two audio sources. GetComponent<AudioSource> on it gives scream, the first
    // one added, so ZombieScream is handed shout directly.
    AudioSource scream = zombie.AddComponent<AudioSource>();
    scream.clip = new AudioClip { name = "scream" };
    AudioSource shout = zombie.AddComponent<AudioSource>();
    shout.clip = new AudioClip { name = "shout" };
    zombie.AddComponent<ZombieScream>().shout = shout;
    menuManager.zombieAS = new[] { scream, shout };

    Light lamp = light.AddComponent<Light>();
    light.AddComponent<FlickLight>().lightSource = lamp;

    // Slot 0 holds the very Material object in outfits[0], and slot 1 holds the flag.
    swat.AddComponent<SkinnedMeshRenderer>().materials = new[] { menuManager.outfits[0], new Material { name = "flag" } };
    menuManager.swat = swat;
    menuManager.disableObjects = new[] { swat, zombie };

    Engine.Wake();
  }

  /// <summary>
  /// The name is what the GUI trace prints for a texture button or drawing, so it is what
  /// identifies the placeholder.
  /// </summary>
  static Texture2D Texture(string name)
  {
    return new Texture2D { name = name };
  }
}
