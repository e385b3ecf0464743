/*
 * Checks the main menu of a fresh run: what it shows and plays, the options and joystick setup and
 * the PlayerPrefs they save, single play, escape, the rate prompt, and the background light and
 * zombie. Each test builds its own Scene; the notifications test runs the program in a separate
 * process, since registration happens once a run.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
  [Fact]
  public void StartShowsTheMainMenuWithTheSavedSoundsOutfitAndFlag()
  {
    Scene scene = new Scene();
    string screen = scene.Run("screen");
    foreach (string control in new[] { "logo", "options", "shop", "info", "SINGLE PLAY", "CO-OP PLAY", "CUSTOMIZE" }) Assert.Contains($"button \"{control}\"", screen);
    Assert.Contains("music playing", scene.Run("objects"));

    // With music and sound off, outfit 2 and flag 18 saved, reloading the menu stops the music,
    // mutes the scream and sets the outfit material and the flag texture offset 0.25,0.25.
    PlayerPrefs.SetInt("IsMusicOn", 0);
    PlayerPrefs.SetInt("IsSoundOn", 0);
    PlayerPrefs.SetInt("SelectedOutfit", 2);
    PlayerPrefs.SetInt("Flag", 18);
    string objects = scene.Run("scene menu", "objects");
    Assert.Contains("music stopped", objects);
    Assert.Contains("scream stopped volume 0", objects);
    Assert.Contains("materials outfit2, flag _MainTex=0.25,0.25", objects);
  }

  [Fact]
  public void OptionsApplyAndSaveAtOnceButSensitivityOnBack()
  {
    Scene scene = new Scene();
    // The three clicks at x 688 turn sound off, music off and joystick on; these and the quality
    // are saved at once, but the sensitivity drag stays 2 in PlayerPrefs until BACK saves 5.
    string played = scene.Run("click options", "click 688 268", "click 688 340", "click 688 412", "click HIGH", "drag 672 504 1056 504");
    Assert.Contains("scream Pause", played);
    Assert.Contains("music Pause", played);
    Assert.Contains("QualityLevel 2", played);
    Assert.Contains("scream stopped volume 0", scene.Run("objects"));
    Assert.Equal(new[] { 0, 0, 1, 2 }, new[] { PlayerPrefs.GetInt("IsSoundOn"), PlayerPrefs.GetInt("IsMusicOn"), PlayerPrefs.GetInt("IsJoystickOn"), PlayerPrefs.GetInt("GraphicsSetting") });
    Assert.Equal(2f, PlayerPrefs.GetFloat("Sensitivity"));
    scene.Run("click BACK");
    Assert.Equal(5f, PlayerPrefs.GetFloat("Sensitivity"));
  }

  [Fact]
  public void JoystickSetupBindsFivePressesAndRestartsAtFire()
  {
    Scene scene = new Scene();
    // Escape after two presses keeps fire 11 and reload 12; a reopened setup starts again at FIRE,
    // and a press made before Cancel is still saved.
    scene.Run("click options", "click 688 412", "click JOY SETUP", "joy 11", "joy 12", "key escape", "click JOY SETUP");
    Assert.Equal(new[] { 11, 12 }, new[] { PlayerPrefs.GetInt("JKeyFire"), PlayerPrefs.GetInt("JKeyReload") });
    Assert.Contains("FIRE", scene.Run("joy 13", "click Cancel", "click JOY SETUP", "screen"));
    Assert.Equal(13, PlayerPrefs.GetInt("JKeyFire"));

    string done = scene.Run("joy 1", "joy 2", "joy 3", "joy 4", "joy 5", "screen");
    Assert.Contains("button \"OK\"", done);
    Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { Constants.JKeyFire, Constants.JKeyReload, Constants.JKeySwitch, Constants.JKeyRepair, Constants.JKeyEscape });
    Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { PlayerPrefs.GetInt("JKeyFire"), PlayerPrefs.GetInt("JKeyReload"), PlayerPrefs.GetInt("JKeySwitch"), PlayerPrefs.GetInt("JKeyRepair"), PlayerPrefs.GetInt("JKeyEscape") });
    Assert.Contains("PREFERENCES", scene.Run("click OK", "screen"));
  }

  [Fact]
  public void SinglePlayTileSavesTheLevelAndLoads()
  {
    Scene scene = new Scene();
    PlayerPrefs.SetInt("MaxWave", 7);
    // With MaxWave 7 the screen offers to continue from wave 7; after the click at 1100,52, the
    // tile level5 saves level 4, StartMaxWave 0 and the Survival mode.
    Assert.Contains("Continue from (Wave 7)", scene.Run("click SINGLE PLAY", "screen"));
    Assert.Contains("LoadLevel loading", scene.Run("click 1100 52", "click level5"));
    Assert.Equal(new[] { 4, 0, (int)GameMode.Survival }, new[] { PlayerPrefs.GetInt("LevelToBeLoaded"), PlayerPrefs.GetInt("StartMaxWave"), PlayerPrefs.GetInt("GameMode") });
  }

  [Fact]
  public void EscapeGoesBackAndQuitsFromTheMenu()
  {
    Scene scene = new Scene();
    foreach (string screen in new[] { "options", "SINGLE PLAY" })
    {
      Assert.Contains("CUSTOMIZE", scene.Run("click " + screen, "key escape", "screen"));
    }
    Assert.Contains("PREFERENCES", scene.Run("click options", "click 688 412", "click JOY SETUP", "key escape", "screen"));
    // The first escape only leaves the options for the main menu; the escape on the main menu
    // quits.
    Assert.DoesNotContain("Quit", scene.Run("key escape"));
    Assert.Contains("Quit", scene.Run("key escape"));
  }

  [Fact]
  public void CustomizeLoadsItsSceneAndInfoOpensThePublisher()
  {
    Scene scene = new Scene();
    Assert.Contains("OpenURL market://search?q=pub:Mivalix", scene.Run("click info"));
    Assert.Contains("LoadLevel customize", scene.Run("click CUSTOMIZE"));
  }

  [Fact]
  public void RatePromptOpensOnTheFifthStartOnce()
  {
    Scene scene = new Scene();
    // The first scene is the first start and each scene menu one more, so the fourth reload is the
    // fifth start; its prompt opens between 1.9 and 2.1 seconds later, and a sixth start opens
    // none.
    Assert.DoesNotContain("OpenURL", scene.Run("wait 2", "scene menu", "wait 2", "scene menu", "wait 2", "scene menu", "wait 2", "scene menu", "wait 1.9"));
    Assert.Contains("OpenURL market://details?id=com.example.menu", scene.Run("wait 0.2"));
    Assert.DoesNotContain("OpenURL", scene.Run("scene menu", "wait 2.1"));
  }

  [Fact]
  public void NotificationsAreRegisteredOnSinglePlayOnceARun()
  {
    string printed = Scene.Start("screen", "click SINGLE PLAY", "key escape", "click SINGLE PLAY", "quit");
    // Two visits to SINGLE PLAY in one process print the registration once.
    Assert.Single(printed.Split('\n'), line => line == "RegisterForNotifications Badge, Sound, Alert");
  }

  [Fact]
  public void LevelUpAndHidingTheBackground()
  {
    Scene scene = new Scene();
    scene.Run("message Menu LevelUp");
    // The LevelUp message raises the experience to 101, and a second level-up raises it to 401.
    Assert.Equal(101, PlayerPrefs.GetInt("ExperiencePoints"));
    MenuManager.me.LevelUp();
    Assert.Equal(401, PlayerPrefs.GetInt("ExperiencePoints"));
    MenuManager.me.ToggleDisableObjects(false);
    string objects = scene.Run("objects");
    Assert.Contains("Swat inactive", objects);
    Assert.Contains("Zombie inactive", objects);
  }

  [Fact]
  public void FocusReappliesTheSavedSound()
  {
    Scene scene = new Scene();
    PlayerPrefs.SetInt("IsMusicOn", 0);
    PlayerPrefs.SetInt("IsSoundOn", 0);
    string played = scene.Run("focus");
    Assert.Contains("music Pause", played);
    Assert.Contains("shout Pause", played);
  }

  [Fact]
  public void LightFlickersAndZombieAttacksWithItsSounds()
  {
    Scene scene = new Scene();
    float first = Light().intensity;
    scene.Run("wait 0.5");
    // Half a second in, the light's intensity lies within 0.025 of 0.4 and differs from its first
    // value.
    Assert.InRange(Light().intensity, 0.375f, 0.425f);
    Assert.NotEqual(first, Light().intensity);

    // Counting from the scene start: no attack by 2.9 seconds, one by 3.1 with an attack type from
    // 1 to 5, none more by 11.0, and another by 15.2.
    Assert.DoesNotContain("attack", scene.Run("wait 2.4"));
    Assert.Matches("SetTrigger attack\nZombie: SetInteger attack_type [1-5]\n", scene.Run("wait 0.2"));
    Assert.DoesNotContain("attack", scene.Run("wait 7.9"));
    Assert.Contains("SetTrigger attack", scene.Run("wait 4.2"));
    Assert.Contains("shout Play", scene.Run("message Zombie Scream"));
    Assert.Contains("scream Play", scene.Run("message Zombie AttackPlayer"));
  }

  static Light Light() => GameObject.Find("Light").GetComponent<Light>();
}
