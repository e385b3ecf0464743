// Runs the menu scene as the start does, one new run a test, and returns what the commands printed.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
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

  // The start in a process of its own, for what is kept once a run.
  public static string Start(params string[] commands)
  {
    ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
      { RedirectStandardInput = true, RedirectStandardOutput = true };
    using Process process = Process.Start(info);
    process.StandardInput.Write(string.Join("\n", commands) + "\n");
    process.StandardInput.Close();
    string printed = process.StandardOutput.ReadToEnd();
    process.WaitForExit();
    return printed;
  }

  // The vertical scroll of the last scroll view drawn at that place.
  public static float ScrollY(string screen, string view)
  {
    return float.Parse(Regex.Matches(screen, "scrollview \"\" " + view + " \\S+ [\\d.]+,([\\d.]+)")[^1].Groups[1].Value, CultureInfo.InvariantCulture);
  }
}
