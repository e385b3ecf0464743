// Which list a finger drags.
public enum ScrollType
{
  None,
  Filters,
  Rooms,
  Buy,
  Mode
}
