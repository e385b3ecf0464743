// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI): it records every control drawn, with its
// rect on screen, and answers clicks, slider drags and selection grids from the host's mouse.
using System.Collections.Generic;

namespace UnityEngine
{
  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

  public class GUIStyle
  {
    public int fontSize;
    public TextAnchor alignment;
    public static GUIStyle none => new GUIStyle();
  }

  public class GUISkin : Object
  {
    public GUIStyle button = new GUIStyle();
    public GUIStyle label = new GUIStyle();
    public GUIStyle[] customStyles = new GUIStyle[0];
  }

  public class Texture : Object { }

  public class Texture2D : Texture { }

  // A control drawn in the last frame, as the host prints it.
  public class GUIControl
  {
    public string kind, text, value;
    public Rect rect;
    public bool disabled;
    public override string ToString() => $"{kind} \"{text?.Replace("\n", "\\n")}\" {rect}" + (value == null ? "" : " " + value) + (disabled ? " disabled" : "");
  }

  public static class GUI
  {
    public static GUISkin skin;
    public static bool enabled = true;
    public static Color color = Color.white;
    public static List<GUIControl> controls = new List<GUIControl>();
    private static readonly GUISkin defaultSkin = new GUISkin();
    private static readonly Stack<(Vector2, Rect)> scrollViews = new Stack<(Vector2, Rect)>();
    private static Vector2 offset;
    private static Rect clip;
    private static Vector2 pressPosition;
    private static bool used;

    private static Vector2 Mouse => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

    internal static void BeginFrame()
    {
      controls = new List<GUIControl>();
      used = false;
      if (Input.GetMouseButtonDown(0)) pressPosition = Mouse;
    }

    // Each OnGUI starts from the default state.
    internal static void Call(Behaviour behaviour)
    {
      skin = defaultSkin;
      enabled = true;
      color = Color.white;
      offset = Vector2.zero;
      clip = new Rect(0, 0, Screen.width, Screen.height);
      scrollViews.Clear();
      Engine.Call(behaviour, "OnGUI");
    }

    // Records a control at its place on screen, clipped by the scroll views it is in.
    private static GUIControl Draw(string kind, Rect position, string text, string value = null)
    {
      float x = Mathf.Max(position.x + offset.x, clip.x), y = Mathf.Max(position.y + offset.y, clip.y);
      Rect rect = new Rect(x, y, Mathf.Min(position.x + offset.x + position.width, clip.x + clip.width) - x,
        Mathf.Min(position.y + offset.y + position.height, clip.y + clip.height) - y);
      GUIControl control = new GUIControl { kind = kind, text = text, value = value, rect = rect, disabled = !enabled };
      if (rect.width > 0 && rect.height > 0) controls.Add(control);
      return control;
    }

    // A click is a press and a release both inside the control; the first control drawn under it takes it.
    private static bool Clicked(GUIControl control)
    {
      if (used || !enabled || !Input.GetMouseButtonUp(0) || !control.rect.Contains(pressPosition) || !control.rect.Contains(Mouse)) return false;
      used = true;
      return true;
    }

    public static bool Button(Rect position, string text, GUIStyle style = null) => Clicked(Draw("button", position, text));

    public static bool Button(Rect position, Texture image, GUIStyle style = null) => Clicked(Draw("button", position, image?.name));

    public static bool Toggle(Rect position, bool value, string text)
    {
      return Clicked(Draw("toggle", position, text, value ? "on" : "off")) ? !value : value;
    }

    // The thumb follows a press that began inside the slider, until its release.
    public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
    {
      GUIControl control = Draw("slider", position, string.Empty);
      if (enabled && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && control.rect.Contains(pressPosition))
      {
        value = Mathf.Clamp(leftValue + (Mouse.x - control.rect.x) / control.rect.width * (rightValue - leftValue), leftValue, rightValue);
      }
      control.value = value.ToString("0.##");
      return value;
    }

    public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
    {
      GUIControl control = Draw("grid", position, string.Join("|", texts), selected.ToString());
      if (!Clicked(control)) return selected;
      int rows = (texts.Length + xCount - 1) / xCount;
      int cell = (int)((Mouse.y - control.rect.y) / (control.rect.height / rows)) * xCount + (int)((Mouse.x - control.rect.x) / (control.rect.width / xCount));
      return cell < texts.Length ? cell : selected;
    }

    public static void Label(Rect position, string text) { Draw("label", position, text); }

    public static void Box(Rect position, string text, GUIStyle style = null) { Draw("box", position, text); }

    public static void DrawTexture(Rect position, Texture image) { Draw("texture", position, image?.name); }

    // Content drawn inside is offset by the scroll position and clipped to the view; the position is clamped to the content.
    public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
    {
      scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(0, viewRect.width - position.width)),
        Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(0, viewRect.height - position.height)));
      GUIControl view = Draw("scrollview", position, string.Empty, scrollPosition.ToString());
      scrollViews.Push((offset, clip));
      offset = new Vector2(offset.x + position.x - viewRect.x - scrollPosition.x, offset.y + position.y - viewRect.y - scrollPosition.y);
      clip = view.rect;
      return scrollPosition;
    }

    public static void EndScrollView() { (offset, clip) = scrollViews.Pop(); }
  }
}
