// Runs the menu scene as the start does, one new run a test, and returns what each command printed.
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Scene
{
  private readonly StringWriter output = new StringWriter();
  private readonly Host host;

  public Scene()
  {
    host = new Host(output);
  }

  public string Run(params string[] commands)
  {
    output.GetStringBuilder().Clear();
    foreach (string command in commands) host.Run(command);
    return output.ToString();
  }
}
