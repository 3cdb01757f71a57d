// A plain stand-in for the Unity engine: its value types, input, saved preferences, rendering,
// sound and UI parts, with only the members that the game's scripts and its start call. Sound,
// vibration and drawing do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        /// <summary>
        /// Approximate, as in Unity: true when the two are less than 1e-5 apart.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>
        /// Moves current toward target by at most maxDistanceDelta, landing on target when closer.
        /// </summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toward = target - current;
            float distance = toward.magnitude;
            return distance <= maxDistanceDelta || distance == 0 ? target : current + toward * (maxDistanceDelta / distance);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public static Vector2 zero => new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector2Int
    {
        public int x, y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        /// <summary>
        /// Halves go to the even number, as in Unity.
        /// </summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
        public static float time => Engine.frame / 60f;
    }

    public enum KeyCode { Z, LeftShift }

    public enum SendMessageOptions { DontRequireReceiver }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>
    /// Reports the axes that the host sets for the coming frame; no key, mouse button or touch.
    /// </summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new();

        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => new Touch();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>
    /// Saved in a small file of key=value lines, so that values outlive a run.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".maze-playerprefs");

        static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static int GetInt(string key, int defaultValue) => Read().GetValueOrDefault(key, defaultValue);

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll() => File.Delete(path);
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    /// <summary>
    /// A square trigger of half-width radius around its object's position.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public float radius = 0.5f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The host's builders of the scenes in the build, by index.
        /// </summary>
        public static Action[] scenes = { };

        /// <summary>
        /// Takes the scene's objects out and builds the scene again.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.Clear();
            scenes[sceneBuildIndex]();
        }
    }
}
