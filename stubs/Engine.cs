// Stand-in for the Unity engine (UnityEngine): objects, components, the frame loop, coroutines and the player's settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
    public string name;

    public static T[] FindObjectsOfType<T>() where T : Object
    {
      return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public static void DontDestroyOnLoad(Object target)
    {
      ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;
    }
  }

  public class GameObject : Object
  {
    public bool activeSelf = true;
    internal bool persistent;
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
      this.name = name;
      Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
      T component = new T { name = name, gameObject = this };
      components.Add(component);
      // A component added to a running scene wakes at once; a scene being built wakes in Engine.Wake.
      if (Engine.awake) Engine.Awake(component);
      return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);

    public void SetActive(bool value) { activeSelf = value; }

    public void SendMessage(string methodName, object value = null)
    {
      foreach (Component component in components.ToArray()) Engine.Call(component, methodName, value);
    }
  }

  public class Component : Object
  {
    public GameObject gameObject;
    internal bool awakened;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    // What the host's "objects" command prints of this component.
    internal virtual string State() => string.Empty;
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
    internal bool started;
    internal override string State() => enabled ? "enabled" : "disabled";
  }

  public class MonoBehaviour : Behaviour
  {
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      Coroutine coroutine = new Coroutine { owner = this, routine = routine };
      // A coroutine runs to its first yield at once.
      if (coroutine.Step()) Engine.coroutines.Add(coroutine);
      return coroutine;
    }
  }

  public class Coroutine
  {
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    private float resumeTime;
    private int stepFrame;

    // Runs to the next yield; false once the routine has ended or thrown.
    internal bool Step()
    {
      try
      {
        if (!routine.MoveNext()) return false;
      }
      catch (Exception e)
      {
        Debug.Log(e);
        return false;
      }
      stepFrame = Engine.frame;
      if (routine.Current is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
      return true;
    }

    // A yield waits at least for the next frame; a download holds that frame until it is done.
    internal bool Ready
    {
      get
      {
        if (Engine.frame <= stepFrame || Time.time < resumeTime) return false;
        (routine.Current as WWW)?.Wait();
        return true;
      }
    }
  }

  public class WaitForSeconds
  {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public class HideInInspector : Attribute { }

  // The engine's loop, run by the host: it wakes a built scene, then runs frames at a fixed 1/60 s.
  public static class Engine
  {
    public static TextWriter output = Console.Out;
    public static bool quit;
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    internal static bool awake;
    internal static int frame;
    internal static string levelToLoad;

    public static void Trace(string line) { output.WriteLine(line); }

    // Awake for every component of the scene's active objects, once their fields are wired.
    public static void Wake()
    {
      foreach (Component component in Components().Where(c => !c.awakened).ToArray()) Awake(component);
      awake = true;
    }

    internal static void Awake(Component component)
    {
      component.awakened = true;
      Call(component, "Awake");
    }

    public static void Frame()
    {
      frame++;
      Time.deltaTime = 1f / 60;
      Time.time += Time.deltaTime;
      foreach (Behaviour behaviour in Behaviours())
      {
        if (!behaviour.started)
        {
          behaviour.started = true;
          Call(behaviour, "Start");
        }
        Call(behaviour, "Update");
      }
      foreach (Coroutine coroutine in coroutines.ToArray())
      {
        if (coroutine.owner.gameObject.activeSelf && coroutine.Ready && !coroutine.Step()) coroutines.Remove(coroutine);
      }
      GUI.BeginFrame();
      foreach (Behaviour behaviour in Behaviours()) GUI.Call(behaviour);
      Input.EndFrame();
      // A level load ends the menu scene at the frame's end; the loaded scenes are not part of this project.
      if (levelToLoad != null) EndScene();
    }

    // Sends a message to every script of the scene, as the engine does for application events.
    public static void Broadcast(string methodName, object value)
    {
      foreach (GameObject o in objects.Where(o => o.activeSelf).ToArray()) o.SendMessage(methodName, value);
    }

    // The host's side of a level load: the scene's objects are destroyed, those kept on load stay.
    public static void EndScene() { Unload(o => !o.persistent); }

    // A new run of the program: every object destroyed, the settings and the clock back to nothing.
    public static void Reset()
    {
      Unload(o => true);
      PlayerPrefs.DeleteAll();
      Time.time = 0;
      quit = false;
    }

    public static string Describe()
    {
      return string.Join("\n", objects.Select(o => o.name + (o.activeSelf ? " active" : " inactive") + string.Concat(
        o.components.Select(c => "\n  " + c.GetType().Name + " " + c.State()))));
    }

    internal static void Unload(Func<GameObject, bool> destroyed)
    {
      levelToLoad = null;
      foreach (GameObject o in objects.Where(destroyed).ToArray())
      {
        foreach (Component component in o.components) Call(component, "OnDestroy");
        objects.Remove(o);
        coroutines.RemoveAll(c => c.owner.gameObject == o);
      }
      awake = false;
    }

    static IEnumerable<Component> Components() => objects.Where(o => o.activeSelf).SelectMany(o => o.components);

    static Behaviour[] Behaviours() => Components().OfType<Behaviour>().Where(b => b.enabled && b.gameObject.activeSelf).ToArray();

    // Calls a script's message by name, with the value where the method takes one; an exception is printed and the frame goes on.
    internal static void Call(object target, string methodName, object value = null)
    {
      MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (method == null) return;
      try
      {
        method.Invoke(target, method.GetParameters().Length == 1 ? new[] { value } : null);
      }
      catch (TargetInvocationException e)
      {
        Debug.Log(e.InnerException);
      }
    }
  }

  public static class Time
  {
    public static float time;
    public static float deltaTime;
    public static float timeScale = 1;
  }

  public static class SleepTimeout
  {
    public const int NeverSleep = -1;
  }

  public static class Screen
  {
    public static int width = 1280;
    public static int height = 720;
    public static int sleepTimeout;
  }

  public static class Application
  {
    public static int targetFrameRate;
    public static string bundleIdentifier = "com.example.menu";

    public static void LoadLevel(string name)
    {
      Engine.Trace("LoadLevel " + name);
      Engine.levelToLoad = name;
    }

    public static void Quit()
    {
      Engine.Trace("Quit");
      Engine.quit = true;
    }

    public static void OpenURL(string url) { Engine.Trace("OpenURL " + url); }
  }

  public static class QualitySettings
  {
    public static void SetQualityLevel(int index) { Engine.Trace("QualityLevel " + index); }
  }

  public static class Debug
  {
    public static void Log(object message) { Engine.Trace(message?.ToString()); }
  }

  // Holds the player's settings for the run.
  public static class PlayerPrefs
  {
    private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    public static bool HasKey(string key) => values.ContainsKey(key);
    public static void DeleteAll() { values.Clear(); }
    public static void SetInt(string key, int value) { values[key] = value; }
    public static void SetFloat(string key, float value) { values[key] = value; }
    public static void SetString(string key, string value) { values[key] = value; }
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
  }
}
