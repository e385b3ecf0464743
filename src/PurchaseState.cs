// None, or the purchase dialog that is open.
public enum PurchaseState
{
  None,
  Success,
  Failed
}
