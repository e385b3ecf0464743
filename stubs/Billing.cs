// Stand-in for the app store's billing: no purchase is ever paid for here; only a test's own call marks a product paid.
using System.Collections.Generic;

public static class Billing
{
  internal static readonly HashSet<string> paid = new HashSet<string>();

  public static bool Purchase(string product) => paid.Contains(product);
}
