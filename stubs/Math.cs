// Stand-in for the Unity engine's math types (UnityEngine): vectors, rects, colours, Mathf and Random.
using System;

namespace UnityEngine
{
  public struct Vector2
  {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public float sqrMagnitude => x * x + y * y;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
      t = Mathf.Clamp(t, 0, 1);
      return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
    }
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    /// <summary>
    /// Unity writes a Vector2 in parentheses, with a comma and a space and fixed decimals; this
    /// stub writes x,y with at most two decimals, as 1.5,2.
    /// </summary>
    public override string ToString() => $"{x:0.##},{y:0.##}";
  }

  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : new Vector3(0, 0, 0);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
  }

  public struct Rect
  {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    public override string ToString() => $"{x:0.##},{y:0.##} {width:0.##}x{height:0.##}";
  }

  public struct Color
  {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1, 1);
  }

  public static class Mathf
  {
    public static int Max(int a, int b) => Math.Max(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Min(int a, int b) => Math.Min(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
    /// <summary>
    /// With min above max, Math.Clamp throws ArgumentException for both overloads, while Unity's
    /// Mathf.Clamp throws nothing and returns a value.
    /// </summary>
    public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
    public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
  }

  public static class Random
  {
    private static readonly System.Random random = new System.Random();
    // The upper bound is excluded for ints and included for floats, as in Unity; swapped bounds are swapped back.
    public static int Range(int min, int max) => random.Next(Math.Min(min, max), Math.Max(min, max));
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
  }
}
