// Vertical anchor of MenuManager's GUIButton; 0 centres the rect on y.
public enum VAlign
{
  CENTER
}
