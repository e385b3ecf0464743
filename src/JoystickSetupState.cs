// The joystick wizard's steps, in order.
public enum JoystickSetupState
{
  Fire,
  Reload,
  Switch,
  Repair,
  Escape,
  Complete
}
