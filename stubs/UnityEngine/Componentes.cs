// Stand-in for the engine's built-in components and services: physics bodies and box colliders, renderer
// and material, camera, mesh, sound, textures, screen, input, time, level loading, log and random numbers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity = Vector3.zero;
        public Vector3 centerOfMass = Vector3.zero;
        public float mass = 1;
        internal bool asleep;
        public void Sleep() => asleep = true;
        public bool IsSleeping() => asleep;
    }

    public class PhysicMaterial : Object { }

    /// <summary>A box at its transform's position, of the size the scene gives.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        public Vector3 size = Vector3.one;

        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) if (t.gameObject.rigidbody) return t.gameObject.rigidbody; return null; }
        }

        /// <summary>
        /// Compares axis-aligned boxes from position and size alone, ignoring rotation and scale,
        /// unlike Unity, which tests the collider's rotated and scaled shape.
        /// </summary>
        internal bool Overlaps(Collider o)
        {
            Vector3 a = transform.position, b = o.transform.position, d = a - b;
            return Math.Abs(d.x) * 2 < size.x + o.size.x && Math.Abs(d.y) * 2 < size.y + o.size.y && Math.Abs(d.z) * 2 < size.z + o.size.z;
        }
    }

    public class BoxCollider : Collider { }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public int vertexCount => vertices.Length;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color c) => colors[property] = c;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.white;
        public void SetFloat(string property, float f) => floats[property] = f;
        public float GetFloat(string property) => floats.TryGetValue(property, out var f) ? f : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class AudioSource : Behaviour
    {
        public bool loop;
        public float pitch = 1;
        public bool isPlaying;

        /// <summary>
        /// Only marks the source as playing and records its name; unlike Unity, no clip is played.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            EngineHost.Played.Add(name);
            Console.WriteLine("som: " + name);
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class GUIStyle
    {
        public string name = "";
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
        public static bool fullScreen;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        /// <summary>
        /// Returns the value the host set, unsmoothed, whereas Unity eases keyboard axes by each
        /// axis's gravity and sensitivity settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => held.Contains(name) && !heldBefore.Contains(name);
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Application
    {
        public static void LoadLevel(string name) => EngineHost.pendingLoad = name;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Log.Add(message?.ToString());
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static float value => (float)rng.NextDouble();
    }
}
