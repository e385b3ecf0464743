using UnityEngine;
using System.Collections.Generic;

// Draws every registered IGUI, in order of registration; the menu scene holds one.
public class GUIDrawer : MonoBehaviour
{
  private static List<IGUI> guis = new List<IGUI>();

  public static void Register(IGUI gui)
  {
    guis.Add(gui);
  }

  public static void Unregister(IGUI gui)
  {
    guis.Remove(gui);
  }

  void OnGUI()
  {
    foreach (IGUI gui in guis.ToArray()) gui.OnDGUI();
  }
}
