// The engine's host: a new run with the menu scene loaded, then frames run for each typed command.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class Host
{
  public Host(TextWriter output)
  {
    Engine.output = output;
    Engine.Reset();
    PhotonNetwork.Reset();
    MenuScene.Load();
    Frames(1);
  }

  // Runs one command, each at least one frame; false once the program has quit.
  public bool Run(string line)
  {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string rest = string.Join(" ", words.Skip(1));
    float[] numbers = words.Skip(1).Select(w => float.TryParse(w, out float n) ? n : float.NaN).ToArray();
    switch (words.FirstOrDefault())
    {
      case "screen":
        Frames(1);
        foreach (GUIControl control in GUI.controls) Engine.Trace(control.ToString());
        break;
      case "objects":
        Frames(1);
        Engine.Trace(Engine.Describe());
        break;
      case "click":
        // A selection grid's cell is found by its text too.
        GUIControl target = GUI.controls.FirstOrDefault(c => c.text == rest || c.kind == "grid" && c.text.Split('|').Contains(rest));
        if (numbers.Length == 2 && !float.IsNaN(numbers[0] + numbers[1])) Drag(numbers[0], numbers[1], numbers[0], numbers[1], 1);
        else if (target == null) Engine.Trace("no control \"" + rest + "\"");
        else
        {
          string[] cells = target.text.Split('|');
          float width = target.rect.width / cells.Length, x = target.rect.x + width * (Array.IndexOf(cells, rest) + 0.5f);
          Drag(x, target.rect.y + target.rect.height / 2, x, target.rect.y + target.rect.height / 2, 1);
        }
        break;
      case "drag":
        Drag(numbers[0], numbers[1], numbers[2], numbers[3], 10);
        break;
      case "key":
        Input.Key(rest);
        Frames(1);
        break;
      case "joy":
        Input.Key("joystick button " + rest);
        Frames(1);
        break;
      case "wait":
        Frames((int)(numbers[0] * 60));
        break;
      case "pause":
      case "resume":
        Engine.Broadcast("OnApplicationPause", words[0] == "pause");
        Frames(1);
        break;
      case "focus":
        Engine.Broadcast("OnApplicationFocus", true);
        Frames(1);
        break;
      case "message":
        GameObject.Find(words[1])?.SendMessage(words[2]);
        Frames(1);
        break;
      case "room":
        PhotonNetwork.AddRoom(words[1], (int)numbers[1], (int)numbers[2], (int)numbers[3], numbers.Length > 4 ? (int)numbers[4] : 4);
        Frames(1);
        break;
      case "offline":
      case "online":
        PhotonNetwork.SetReachable(words[0] == "online");
        Frames(1);
        break;
      case "scene":
        Engine.EndScene();
        MenuScene.Load();
        Frames(1);
        break;
      case "quit":
        return false;
      default:
        Engine.Trace("unknown command: " + line);
        break;
    }
    return !Engine.quit;
  }

  // A press, then a move over the given frames, the last of which releases.
  void Drag(float x1, float y1, float x2, float y2, int steps)
  {
    Input.Mouse(x1, y1, true);
    Frames(1);
    for (int i = 1; i <= steps; i++)
    {
      Input.Mouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, i < steps);
      Frames(1);
    }
    // One more frame draws the screen that the release led to.
    Frames(1);
  }

  static void Frames(int count)
  {
    for (int i = 0; i < count; i++) Engine.Frame();
  }
}
