/*
 * Holds a GUI skin passed to Init, and asks the device for alert, badge and sound notifications.
 */
using UnityEngine;
using UnityEngine.iOS;

public static class NotificationManager
{
  private static GUISkin skin;
  /// <summary>
  /// This flag is static and nothing here clears it.
  /// </summary>
  private static bool registered;

  public static void Init(GUISkin guiSkin)
  {
    skin = guiSkin;
  }

  // The device is asked once per run.
  public static void RegisterNotifications()
  {
    if (registered) return;
    registered = true;
    NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
  }
}
