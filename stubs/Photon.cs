// Stand-in for Photon PUN and its cloud server: a game server inside this process, keeping rooms in lobbies, and
// the client's callbacks sent to every script from a queue at the next frames, as PUN's handler object does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
  public class Hashtable : Dictionary<object, object>
  {
    public new object this[object key] { get => TryGetValue(key, out object value) ? value : null; set => base[key] = value; }
  }
}

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, @in, ru, rue, none }

public enum LobbyType { Default }

public class TypedLobby
{
  public string Name;
  public LobbyType Type;
  public static readonly TypedLobby Default = new TypedLobby(string.Empty, LobbyType.Default);
  public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
  public bool IsDefault => string.IsNullOrEmpty(Name);
}

public class RoomOptions
{
  public bool isVisible = true;
  public bool isOpen = true;
  public bool cleanupCacheOnLeave = true;
  public int maxPlayers;
  public Hashtable customRoomProperties;
  public string[] customRoomPropertiesForLobby;
}

public class RoomInfo
{
  public string name;
  public Hashtable customProperties = new Hashtable();
  public int playerCount;
  public int maxPlayers;
}

// A room on the server; the client's own room is this object, so opening or hiding it changes the server's.
public class Room : RoomInfo
{
  public bool open = true;
  public bool visible = true;
  internal string lobby;
}

public class PhotonPlayer
{
  public string name = string.Empty;
}

public class ServerSettings
{
  public string AppID;
  public CloudRegionCode PreferredRegion;
  public void UseCloud(string cloudAppid, CloudRegionCode code) { AppID = cloudAppid; PreferredRegion = code; }
}

public class PhotonHandler : MonoBehaviour
{
  void Update() { PhotonNetwork.Dispatch(); }
}

public static class PhotonNetwork
{
  public static ServerSettings PhotonServerSettings = new ServerSettings();
  public static PhotonPlayer player = new PhotonPlayer();
  public static TypedLobby lobby = TypedLobby.Default;
  public static int sendRate;
  public static int sendRateOnSerialize;
  public static bool isMessageQueueRunning = true;
  public static bool connected { get; private set; }
  public static bool insideLobby { get; private set; }
  public static Room room { get; private set; }
  public static int countOfRooms => rooms.Count;
  public static int countOfPlayersInRooms => rooms.Sum(r => r.playerCount);
  /// <summary>
  /// PUN reports here the server's count of all players outside rooms; this stub counts only its
  /// own client, 1 when connected outside a room and 0 otherwise.
  /// </summary>
  public static int countOfPlayersOnMaster => connected && room == null ? 1 : 0;

  internal static readonly List<Room> rooms = new List<Room>();
  private static readonly List<(string, object)> queue = new List<(string, object)>();
  private static PhotonHandler handler;
  private static bool reachable = true;

  public static bool ConnectUsingSettings(string gameVersion)
  {
    if (!reachable)
    {
      Queue("OnFailedToConnectToPhoton", "ExceptionOnConnect");
      return false;
    }
    connected = true;
    Engine.Trace("Photon: connected to " + PhotonServerSettings.PreferredRegion);
    Queue("OnConnectedToPhoton");
    EnterLobby();
    return true;
  }

  public static bool JoinLobby(TypedLobby typedLobby)
  {
    if (!connected || room != null) return false;
    lobby = typedLobby ?? TypedLobby.Default;
    EnterLobby();
    return true;
  }

  // The visible rooms of the client's lobby.
  public static RoomInfo[] GetRoomList()
  {
    return rooms.Where(r => insideLobby && r.lobby == lobby.Name && r.visible).Select(r => new RoomInfo
      { name = r.name, customProperties = r.customProperties, playerCount = r.playerCount, maxPlayers = r.maxPlayers }).ToArray();
  }

  // A default or null lobby means the lobby the client is in.
  public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
  {
    if (!connected) return false;
    // PUN lets the server make up a unique name when the name is null or empty; this stub keeps
    // such a name as given and checks it against the list like any other.
    if (rooms.Any(r => r.name == roomName))
    {
      Queue("OnPhotonCreateRoomFailed");
      return false;
    }
    room = new Room
    {
      name = roomName, customProperties = roomOptions.customRoomProperties ?? new Hashtable(), playerCount = 1, maxPlayers = roomOptions.maxPlayers,
      open = roomOptions.isOpen, visible = roomOptions.isVisible, lobby = (typedLobby == null || typedLobby.IsDefault ? lobby : typedLobby).Name
    };
    rooms.Add(room);
    insideLobby = false;
    Queue("OnCreatedRoom");
    Queue("OnJoinedRoom");
    return true;
  }

  // A missing, closed or full room fails.
  public static bool JoinRoom(string roomName)
  {
    if (!connected) return false;
    Room found = rooms.FirstOrDefault(r => r.name == roomName);
    if (found == null || !found.open || found.playerCount >= found.maxPlayers)
    {
      // PUN passes this callback, and the create failure above, an object array with the error
      // code and message; this stub sends null for both.
      Queue("OnPhotonJoinRoomFailed");
      return false;
    }
    found.playerCount++;
    room = found;
    insideLobby = false;
    Queue("OnJoinedRoom");
    return true;
  }

  public static void Disconnect()
  {
    if (!connected) return;
    if (room != null)
    {
      room.playerCount--;
      if (room.playerCount <= 0) rooms.Remove(room);
      room = null;
      Queue("OnLeftRoom");
    }
    connected = false;
    insideLobby = false;
    Queue("OnDisconnectedFromPhoton");
  }

  // The host's side: the server reachable or not, a room of another player in the client's lobby, a new run.
  public static void SetReachable(bool value)
  {
    reachable = value;
    if (value || !connected) return;
    Queue("OnConnectionFail", "DisconnectByServer");
    Disconnect();
  }

  public static void AddRoom(string roomName, int level, int wave, int players, int maxPlayers)
  {
    Hashtable properties = new Hashtable { { "level", level }, { "wave", wave } };
    rooms.Add(new Room { name = roomName, customProperties = properties, playerCount = players, maxPlayers = maxPlayers, lobby = lobby.Name });
    if (insideLobby) Queue("OnReceivedRoomListUpdate");
  }

  public static void Reset()
  {
    rooms.Clear();
    queue.Clear();
    handler = null;
    connected = insideLobby = false;
    room = null;
    lobby = TypedLobby.Default;
    reachable = isMessageQueueRunning = true;
  }

  private static void EnterLobby()
  {
    insideLobby = true;
    Queue("OnJoinedLobby");
    Queue("OnReceivedRoomListUpdate");
  }

  private static void Queue(string methodName, object value = null)
  {
    if (handler == null)
    {
      GameObject photonMono = new GameObject("PhotonMono");
      handler = photonMono.AddComponent<PhotonHandler>();
      Object.DontDestroyOnLoad(photonMono);
    }
    queue.Add((methodName, value));
  }

  // Sends what was queued before this frame to every script, while the message queue runs.
  internal static void Dispatch()
  {
    for (int n = queue.Count; n > 0 && isMessageQueueRunning; n--)
    {
      (string methodName, object value) = queue[0];
      queue.RemoveAt(0);
      foreach (GameObject o in Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).Distinct()) o.SendMessage(methodName, value);
    }
  }
}
