// In the order of the mode tiles; saved as int in PlayerPrefs "GameMode".
public enum GameMode
{
  Survival,
  Deathmatch,
  TeamDeathmatch,
  CaptureTheFlag,
  ZombieInfection,
  HostageRescue
}
