// Horizontal anchor of MenuManager's GUIButton; 0 centres the rect on x.
public enum HAlign
{
  CENTER
}
