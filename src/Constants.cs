// Default joystick buttons, until the player sets them up.
public static class Constants
{
  public static int JKeyFire = 0;
  public static int JKeyReload = 1;
  public static int JKeySwitch = 2;
  public static int JKeyRepair = 3;
  public static int JKeyEscape = 4;
}
