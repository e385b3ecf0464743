using UnityEngine;

public static class InputControl
{
  // The mouse position has its origin bottom left, GUI rects top left.
  public static bool IsInRect(Vector2 position, Rect rect)
  {
    return rect.Contains(new Vector2(position.x, Screen.height - position.y));
  }
}
