using UnityEngine;
using Xunit;

public class StartTests
{
  [Fact]
  public void StartShowsTheMainMenu()
  {
    string screen = new Scene().Run("screen");
    Assert.Contains("button \"SINGLE PLAY\"", screen);
  }
}
