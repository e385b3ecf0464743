using UnityEngine;

public static class Utility
{
  // Level n starts at 1 + 100 * (n - 1)^2 XP, so 1 XP is level 1.
  private static int LevelStart(int level)
  {
    return 1 + 100 * (level - 1) * (level - 1);
  }

  public static int XPToLevel(int experiencePoints)
  {
    int level = 1;
    while (LevelStart(level + 1) <= experiencePoints) level++;
    return level;
  }

  // Progress through the current level, 0 to under 1.
  public static float CurrentXPLevelUpRatio(int experiencePoints)
  {
    int level = XPToLevel(experiencePoints);
    return (experiencePoints - LevelStart(level)) / (float)(LevelStart(level + 1) - LevelStart(level));
  }

  // The XP that reaches the next level's start.
  public static int LevelUp(int experiencePoints)
  {
    return LevelStart(XPToLevel(experiencePoints) + 1) - experiencePoints;
  }

  public static string RandomRoomName()
  {
    return "Room" + Random.Range(1000, 10000);
  }

  // Flag f of an 8 by 8 atlas, counted along rows; 63 is the last cell.
  public static Vector2 GetFlagOffset(int f)
  {
    return new Vector2(f % 8 / 8f, f / 8 / 8f);
  }

  // Counts the menu's starts; the fifth opens the app's store page, once.
  public static void RateApp()
  {
    int starts = PlayerPrefs.GetInt("MenuStarts") + 1;
    PlayerPrefs.SetInt("MenuStarts", starts);
    if (starts >= 5 && PlayerPrefs.GetInt("RatePrompted") == 0)
    {
      PlayerPrefs.SetInt("RatePrompted", 1);
      Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }
  }
}
