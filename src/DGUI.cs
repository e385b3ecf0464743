using UnityEngine;

// The screen as a grid of 40 columns by 20 rows, with font sizes that follow the row height.
public static class DGUI
{
  public enum HAlign { LEFT, CENTER, RIGHT }

  public static float GridWidth;
  public static float GridHeight;
  public static float SquareWidth;
  public static int FontSizeMedium;
  public static int FontSizeLarge;
  public static int FontSizeXLarge;
  public static int FontSizeXXLarge;
  public static int FontSize3XLarge;
  public static int FontSize4XLarge;
  public static int FontSize5XLarge;

  public static void CalculateSizes()
  {
    GridWidth = Screen.width / 40f;
    GridHeight = Screen.height / 20f;
    // A tile SquareWidth * n wide and GridHeight * n high is square.
    SquareWidth = GridHeight;
    FontSizeMedium = (int)(GridHeight * 0.5f);
    FontSizeLarge = (int)(GridHeight * 0.6f);
    FontSizeXLarge = (int)(GridHeight * 0.7f);
    FontSizeXXLarge = (int)(GridHeight * 0.8f);
    FontSize3XLarge = (int)(GridHeight * 0.9f);
    FontSize4XLarge = (int)GridHeight;
    FontSize5XLarge = (int)(GridHeight * 1.2f);
  }

  // Grid units to pixels; x is the left edge, the centre or the right edge.
  public static Rect Rect(float x, float y, float width, float height, HAlign align)
  {
    return new Rect((x - width * (int)align / 2f) * GridWidth, y * GridHeight, width * GridWidth, height * GridHeight);
  }

  public static bool Button(float x, float y, float width, float height, string text, HAlign align)
  {
    return GUI.Button(Rect(x, y, width, height, align), text);
  }

  public static void Label(float x, float y, float width, float height, string text, HAlign align)
  {
    GUI.Label(Rect(x, y, width, height, align), text);
  }
}
