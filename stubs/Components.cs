// Stand-in for the Unity engine's components and services (UnityEngine): renderers, lights, audio, animators,
// downloads and the device's notifications. What they would show or play is printed as trace lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
  public class Material : Object
  {
    private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
    public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
    public override string ToString() => name + string.Concat(offsets.Select(o => $" {o.Key}={o.Value}"));
  }

  public class Renderer : Component
  {
    public Material[] materials = new Material[1];
    public Material material { get => materials[0]; set => materials[0] = value; }
    internal override string State() => "materials " + string.Join(", ", materials.Select(m => m?.ToString()));
  }

  public class SkinnedMeshRenderer : Renderer { }

  public class Light : Behaviour
  {
    public float intensity = 1;
    internal override string State() => base.State() + $" intensity {intensity:0.####}";
  }

  public class AudioClip : Object { }

  public class AudioSource : Behaviour
  {
    public AudioClip clip;
    public float volume = 1;
    public bool isPlaying;

    public void Play()
    {
      // This only sets the flag and traces. isPlaying then stays true until Pause, whereas Unity
      // clears it when a non-looping clip finishes.
      isPlaying = true;
      Engine.Trace($"{name}: {clip?.name} Play");
    }

    public void Pause()
    {
      isPlaying = false;
      Engine.Trace($"{name}: {clip?.name} Pause");
    }

    internal override string State() => $"{base.State()} {clip?.name} {(isPlaying ? "playing" : "stopped")} volume {volume}";
  }

  public class Animator : Behaviour
  {
    private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

    public void SetTrigger(string name)
    {
      // The trigger stays true here, while Unity resets a trigger once a transition consumes it.
      parameters[name] = true;
      Engine.Trace($"{this.name}: SetTrigger {name}");
    }

    public void SetInteger(string name, int value)
    {
      parameters[name] = value;
      Engine.Trace($"{this.name}: SetInteger {name} {value}");
    }

    internal override string State() => base.State() + string.Concat(parameters.Select(p => $" {p.Key}={p.Value}"));
  }

  // A real HTTP GET, through the proxy set at the time; a coroutine that yields it waits for the download.
  public class WWW : IDisposable
  {
    private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    private readonly Task download;
    public string text;
    public string error;

    public WWW(string url) { download = Fetch(url); }

    public bool isDone => download.IsCompleted;

    internal void Wait() { download.Wait(); }

    private async Task Fetch(string url)
    {
      try
      {
        HttpResponseMessage response = await client.GetAsync(url);
        text = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
      }
      catch (Exception e)
      {
        error = e.Message;
      }
    }

    public void Dispose() { client.Dispose(); }
  }
}

namespace UnityEngine.iOS
{
  [Flags]
  public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

  public static class NotificationServices
  {
    /// <summary>
    /// This only traces the requested types; on iOS, Unity asks the system to register, which can
    /// prompt the user.
    /// </summary>
    public static void RegisterForNotifications(NotificationType notificationTypes) { Engine.Trace("RegisterForNotifications " + notificationTypes); }
  }
}
