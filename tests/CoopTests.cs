/*
 * Drives the co-op menu against the in-process Photon server: each test starts a scene, connects
 * through CO-OP PLAY, picks a mode and works in its lobby, where the room command adds another
 * player's room by name, level, wave, players and, where given, limit. Waits give the queued
 * server callbacks frames to arrive before the screen and the PhotonNetwork and PlayerPrefs state
 * are checked.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class CoopTests
{
  // CO-OP PLAY, then a mode tile, each given time for the server's answers.
  static Scene Lobby(string mode)
  {
    Scene scene = new Scene();
    scene.Run("click CO-OP PLAY", "wait 0.3", "click " + mode, "wait 0.3");
    return scene;
  }

  [Fact]
  public void CoopConnectsWithTheSavedRegionAndTheCheckedName()
  {
    Scene scene = new Scene();
    // The saved name "  Bob " comes out as "## Bob ##", and with no saved region the client goes
    // to us.
    PlayerPrefs.SetString("PlayerName", "  Bob ");
    Assert.Contains("Photon: connected to us", scene.Run("scene menu", "click CO-OP PLAY", "wait 0.1"));
    Assert.Equal("## Bob ##", PhotonNetwork.player.name);

    // A 25-character name is cut to 20 characters, ending in the space after 25.
    PlayerPrefs.SetString("PlayerName", "A player name of 25 chars");
    PlayerPrefs.SetString("NetworkRegion", "eu");
    Assert.Contains("Photon: connected to eu", scene.Run("key escape", "scene menu", "click CO-OP PLAY", "wait 0.1"));
    Assert.Equal("A player name of 25 ", PhotonNetwork.player.name);

    PlayerPrefs.SetString("NetworkRegion", "moon");
    Assert.Contains("CONNECTING...", scene.Run("key escape", "click CO-OP PLAY", "wait 0.1", "screen"));
    Assert.False(PhotonNetwork.connected);
  }

  [Fact]
  public void ModeSelectionCountsAndEachTileJoinsItsLobby()
  {
    Scene scene = new Scene();
    // One added room of three players gives 1, 1 and 3: one room, this client on the master, and
    // the three players in rooms at 832,153.
    string counts = scene.Run("click CO-OP PLAY", "wait 0.1", "room Other 0 1 3", "screen");
    Assert.Contains("label \"1\" 128,153", counts);
    Assert.Contains("label \"1\" 480,153", counts);
    Assert.Contains("label \"3\" 832,153", counts);

    string[] tiles = { "Survival", "Deathmatch", "TeamDeathmatch", "CaptureTheFlag", "ZombieInfection", "HostageRescue" };
    string[] lobbies = { "Survival", "Deathmatch", "TeamDeathmatch", "CaptureTheFlag", "ZombieInfection", "HostageRandomescue" };
    for (int i = 0; i < tiles.Length; i++)
    {
      // Before the third and fifth tiles the strip is dragged left and given time to settle.
      if (i % 2 == 0 && i > 0) scene.Run("drag 700 400 500 400", "wait 1.1");
      Assert.Contains("RANDOM JOIN", scene.Run("click " + tiles[i], "wait 0.3", "screen"));
      Assert.Equal(lobbies[i], PhotonNetwork.lobby.Name);
      Assert.Equal(i, PlayerPrefs.GetInt("GameMode"));
      scene.Run("click BACK");
    }
  }

  [Fact]
  public void DragOverTheTilesScrollsAndPicksNoneButAClickPicks()
  {
    Scene scene = new Scene();
    // Dragging right and then back left moves the strip but picks no mode: the counts stay on
    // screen and the 960x324 view is off scroll 0,0.
    string dragged = scene.Run("click CO-OP PLAY", "wait 0.3", "drag 300 400 400 400", "drag 500 400 400 400", "wait 1.1", "screen");
    Assert.Contains("NUMBER OF ROOMS", dragged);
    Assert.DoesNotMatch("960x324 0,0", dragged);
    Assert.Contains("RANDOM JOIN", scene.Run("click Deathmatch", "wait 0.3", "screen"));
  }

  [Fact]
  public void SurvivalListsFiltersAndJoinsRooms()
  {
    Scene scene = Lobby("Survival");
    // Alpha shows wave 1 and 2 of 4 players; Full, at 4 of 4, is not listed; Hard, on level 3,
    // gets a disabled Low XP button.
    string list = scene.Run("room Alpha 2 1 2", "room Full 1 1 4", "room Hard 3 9 1", "wait 0.3", "screen");
    Assert.Contains("label \"Alpha\" 240,189 256x90\nlabel \"1\" 448,189 128x90\nlabel \"2/4\"", list);
    Assert.Contains("button \"Low XP\" 736,306 224x72 disabled", list);
    Assert.DoesNotContain("Full", list);

    // The filter at 1085,640 keeps Alpha, hides Hard and leaves one Create button; all brings Hard
    // back.
    string filtered = scene.Run("click 1085 640", "wait 0.3", "screen");
    Assert.Contains("Alpha", filtered);
    Assert.DoesNotContain("Hard", filtered);
    Assert.Single(Regex.Matches(filtered, "button \"Create\""));
    Assert.Contains("Hard", scene.Run("click all", "wait 0.3", "screen"));

    // Joining Alpha raises its count from 2 to 3, stops the message queue for the load and saves
    // level 2.
    Assert.Contains("LoadLevel loading", scene.Run("click Join", "wait 0.1"));
    Assert.Equal(new object[] { "Alpha", 3, true, false, 2 }, new object[] { PhotonNetwork.room.name, PhotonNetwork.room.playerCount, PhotonNetwork.room.visible, PhotonNetwork.isMessageQueueRunning, PlayerPrefs.GetInt("LevelToBeLoaded") });
  }

  [Fact]
  public void SurvivalCreatesARoomListedOnceJoined()
  {
    Scene scene = Lobby("Survival");
    Assert.Contains("LoadLevel loading", scene.Run("click Create", "wait 0.1"));
    Room room = PhotonNetwork.room;
    Assert.Equal(new object[] { 0, 1, 4, true, true }, new object[] { room.customProperties["level"], room.customProperties["wave"], room.maxPlayers, room.visible, room.open });
  }

  [Fact]
  public void RandomJoinJoinsAJoinableRoomOrCreatesOneOnARealLevel()
  {
    Scene scene = Lobby("Survival");
    // With only Hard listed, random join lands on a Survival level from 0 to 5, which is also the
    // level saved for loading.
    scene.Run("room Hard 3 9 1", "wait 0.3", "click RANDOM JOIN", "wait 0.1");
    Assert.InRange((int)PhotonNetwork.room.customProperties["level"], 0, 5);
    Assert.Equal(PhotonNetwork.room.customProperties["level"], PlayerPrefs.GetInt("LevelToBeLoaded"));

    scene = Lobby("Survival");
    scene.Run("room Alpha 2 1 2", "wait 0.3", "click RANDOM JOIN", "wait 0.1");
    Assert.Equal("Alpha", PhotonNetwork.room.name);
  }

  [Fact]
  public void OtherModesListTwelvePlayersOnTheNewModeLevels()
  {
    Scene scene = Lobby("Deathmatch");
    // The filter at 1085,529 keeps Beta on level 7, drawn with a map texture left of the name, and
    // hides Gamma on level 8; Create then makes a level 7 room for twelve.
    string list = scene.Run("room Beta 7 1 11 12", "room Gamma 8 1 3 12", "wait 0.3", "click 1085 529", "wait 0.3", "screen");
    Assert.Contains("texture \"map2\" 64,189 90x90\nlabel \"Beta\" 224,189 256x90\nlabel \"11/12\"", list);
    Assert.DoesNotContain("Gamma", list);
    Assert.Contains("LoadLevel loading", scene.Run("click Create", "wait 0.1"));
    Assert.Equal(new object[] { 7, 12 }, new object[] { PhotonNetwork.room.customProperties["level"], PhotonNetwork.room.maxPlayers });

    Lobby("Deathmatch").Run("click RANDOM JOIN", "wait 0.1");
    Assert.InRange((int)PhotonNetwork.room.customProperties["level"], 6, 8);
    Assert.Equal(12, PhotonNetwork.room.maxPlayers);
    Assert.Equal(PhotonNetwork.room.customProperties["level"], PlayerPrefs.GetInt("LevelToBeLoaded"));
  }

  [Fact]
  public void UnreachableOrLostServerShowsConnectionFailed()
  {
    Scene scene = new Scene();
    // Going offline while connecting, going offline in a lobby and pausing in mode selection all
    // end on the failure message with the client disconnected.
    Assert.Contains("CONNECTION FAILED. PLEASE", scene.Run("offline", "click CO-OP PLAY", "wait 0.1", "screen"));
    Assert.Contains("CUSTOMIZE", scene.Run("click BACK", "screen"));
    Assert.Contains("CONNECTION FAILED. PLEASE", scene.Run("online", "click CO-OP PLAY", "wait 0.3", "click Survival", "wait 0.3", "offline", "wait 0.1", "screen"));
    Assert.Contains("CONNECTION FAILED. PLEASE", scene.Run("online", "click BACK", "click CO-OP PLAY", "wait 0.3", "pause", "wait 0.1", "screen"));
    Assert.False(PhotonNetwork.connected);
  }

  [Fact]
  public void BackOrEscapeFromModeSelectionDisconnectsQuietly()
  {
    Scene scene = new Scene();
    foreach (string back in new[] { "click BACK", "key escape" })
    {
      Assert.Contains("CUSTOMIZE", scene.Run("click CO-OP PLAY", "wait 0.3", back, "wait 0.1", "screen"));
      Assert.False(PhotonNetwork.connected);
    }
  }

  [Fact]
  public void ClosedFullOrTakenRoomShowsJoinFailAndOkReturnsToTheLobby()
  {
    Scene scene = Lobby("Deathmatch");
    scene.Run("room Alpha 7 1 3 12", "wait 0.3");
    // Other players close the room, then fill it, between the list and the join.
    PhotonNetwork.rooms[0].open = false;
    // The join fails while Alpha is closed, and OK shows the lobby with Alpha listed again;
    // reopened at 12 of 12 players, it fails the same way.
    Assert.Contains("ROOM IS FULL OR CLOSED", scene.Run("click Join", "wait 0.1", "screen"));
    Assert.Contains("Alpha", scene.Run("click OK", "wait 0.3", "screen"));
    PhotonNetwork.rooms[0].open = true;
    PhotonNetwork.rooms[0].playerCount = 12;
    Assert.Contains("ROOM IS FULL OR CLOSED", scene.Run("click Join", "wait 0.1", "screen"));

    string list = scene.Run("click OK", "wait 0.3", "screen");
    Assert.Equal("Deathmatch", PhotonNetwork.lobby.Name);
    // The first label named Room followed by digits is the name Create will use; another player's
    // room under that name makes Create fail.
    scene.Run("room " + Regex.Match(list, "label \"(Room\\d+)\"").Groups[1].Value + " 6 1 12 12", "wait 0.3");
    Assert.Contains("ROOM IS FULL OR CLOSED", scene.Run("click Create", "wait 0.1", "screen"));
  }

  [Fact]
  public void RoomListAndFiltersDragAndFling()
  {
    Scene scene = Lobby("Survival");
    // After the 50-pixel drag up, the list at 0,162 has scrolled at least 1, and 1.1 seconds on at
    // least 1 more, so it glides on after release; a drag at x 1080 scrolls the filter column at
    // 992,162.
    string dragged = scene.Run("drag 400 600 400 550", "screen");
    string flung = scene.Run("wait 1.1", "drag 1080 600 1080 550", "wait 1.1", "screen");
    Assert.InRange(Scene.ScrollY(dragged, "0,162"), 1, Scene.ScrollY(flung, "0,162") - 1);
    Assert.True(Scene.ScrollY(flung, "992,162") > 0);
  }
}
