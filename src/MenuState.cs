// The menu's screens.
public enum MenuState
{
  Menu,
  Options,
  ModeSelection,
  SinglePlayLevelSelection,
  MultiPlayLevelSelection,
  FetchingRoomList,
  CounterSelection,
  ConnectingToLobby,
  Connecting,
  ConnectionFail,
  ServerIssues,
  JoinFail,
  /// <summary>
  /// Shop is the front page of tabs; Buy is one tab's product list, as set by
  /// MenuShopManager.ActivateShop.
  /// </summary>
  Shop,
  Buy,
  JoystickSetup
}
