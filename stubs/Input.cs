// Stand-in for the Unity engine's input (UnityEngine.Input): it answers what the host feeds it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode { Escape }

  public static class Input
  {
    // Screen pixels, origin bottom left.
    public static Vector3 mousePosition;
    private static bool button, wasButton;
    private static readonly HashSet<string> keysDown = new HashSet<string>();

    public static bool GetMouseButton(int index) => index == 0 && button;
    public static bool GetMouseButtonDown(int index) => index == 0 && button && !wasButton;
    public static bool GetMouseButtonUp(int index) => index == 0 && !button && wasButton;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key.ToString().ToLower());

    public static bool GetKeyDown(string name)
    {
      if (name != "escape" && !(name.StartsWith("joystick button ") && int.TryParse(name.Substring(16), out int n) && n >= 0 && n < 20))
      {
        throw new ArgumentException("Input Key named: " + name + " is unknown");
      }
      return keysDown.Contains(name);
    }

    // The host's side: the mouse in GUI pixels (origin top left), and a key held down for the next frame.
    public static void Mouse(float x, float y, bool pressed)
    {
      mousePosition = new Vector3(x, Screen.height - y, 0);
      button = pressed;
    }

    public static void Key(string name) { keysDown.Add(name); }

    internal static void EndFrame()
    {
      wasButton = button;
      keysDown.Clear();
    }
  }
}
