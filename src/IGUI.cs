// A thing that draws immediate-mode GUI, called by GUIDrawer.
public interface IGUI
{
  void OnDGUI();
}
