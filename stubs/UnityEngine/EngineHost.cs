// Stand-in for the engine's player loop: holds the scene's objects, loads the scenes the host registers, runs
// frames (Start, FixedUpdate with the plain physics step, Update, coroutines, OnGUI) on a fixed 1/60 s of game
// time, and takes the host's input. Only what the start (example/) and the tests need to play the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public string method;
            public int frame;
            public bool stopped;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static bool loading;
        internal static int frame;
        static double fixedTime;
        internal static string pendingLoad;
        internal static (float, float)? click;
        internal static string typed = "";

        /// <summary>What the last frame's OnGUI drew.</summary>
        public static readonly List<Drawn> Drawing = new List<Drawn>();
        /// <summary>The names of the objects whose sounds played, in order.</summary>
        public static readonly List<string> Played = new List<string>();
        public static readonly List<string> Log = new List<string>();
        public static string LoadedScene { get; private set; }
        public static int Loads { get; private set; }
        /// <summary>How long, in real time, a WWW waits for the server's answer before it stays unfinished.</summary>
        public static TimeSpan RequestWait = TimeSpan.FromSeconds(10);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void HoldKeys(params string[] keys) => Input.held.UnionWith(keys);
        public static void Click(float x, float y) => click = (x, y);
        public static void Type(string text) => typed += text;

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame();
        }

        /// <summary>Everything goes, statics stay; the scene registered under the name is built, then Awake and Main run.</summary>
        public static void LoadScene(string name)
        {
            ClearScene();
            LoadedScene = name;
            Loads++;
            loading = true;
            try { if (scenes.TryGetValue(name, out var build)) build(); }
            finally { loading = false; }
            var all = Behaviours().ToList();
            foreach (var b in all) Call(b, "Awake");
            foreach (var b in all) Call(b, "Main");
        }

        public static void Frame()
        {
            frame++;
            float dt = Time.timeScale / 60f;
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (var b in Behaviours().Where(b => !b.started && b.enabled).ToList())
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e);
            }
            fixedTime += dt;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                PhysicsStep();
            }
            Time.deltaTime = dt;
            CallAll("Update");
            foreach (var r in routines.ToList())
            {
                if (r.frame >= frame || r.stopped || r.body.Current is WWW w && !w.isDone) continue;
                if (r.owner.destroyed || r.owner.gameObject.destroyed || !Advance(r)) routines.Remove(r);
            }
            Drawing.Clear();
            GUI.Reset();
            // OnGUI runs once a frame here, with that frame's click and typed text; Unity calls it
            // several times a frame, once per GUI event such as layout and repaint.
            CallAll("OnGUI");
            click = null;
            typed = "";
            Input.heldBefore = Input.held;
            Input.held = new HashSet<string>();
            if (pendingLoad != null) LoadScene(pendingLoad);
        }

        /// <summary>Back to an empty engine, for a test.</summary>
        public static void Reset()
        {
            ClearScene();
            Input.axes.Clear();
            Input.held.Clear();
            Input.heldBefore.Clear();
            Drawing.Clear();
            Played.Clear();
            Log.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            fixedTime = 0;
            click = null;
            typed = "";
            LoadedScene = null;
            Loads = 0;
            RequestWait = TimeSpan.FromSeconds(10);
        }

        static void ClearScene()
        {
            pendingLoad = null;
            foreach (var o in objects.ToList()) DestroyObject(o);
            routines.Clear();
            touching.Clear();
            GUI.focused = null;
        }

        internal static object StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var name = body.GetType().Name;
            var r = new Routine { owner = owner, body = body, frame = frame, method = name.StartsWith("<") ? name.Substring(1, name.IndexOf('>') - 1) : name };
            if (Advance(r)) routines.Add(r);
            return r;
        }

        internal static void StopCoroutine(MonoBehaviour owner, string method)
        {
            foreach (var r in routines.Where(r => r.owner == owner && r.method == method).ToList())
            {
                r.stopped = true;
                routines.Remove(r);
            }
        }

        static bool Advance(Routine r)
        {
            try { return r.body.MoveNext(); }
            catch (Exception e) { Report(e); return false; }
        }

        internal static void Added(Component c)
        {
            if (loading || !(c is MonoBehaviour b)) return;
            Call(b, "Awake");
            Call(b, "Main");
        }

        internal static void DestroyObject(GameObject o)
        {
            foreach (var child in o.transform.children.ToList()) DestroyObject(child.gameObject);
            o.transform.parent = null;
            o.destroyed = true;
            foreach (var c in o.components) c.destroyed = true;
            objects.Remove(o);
        }

        internal static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out var t))
                types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x))
                    .OrderBy(x => x.Namespace == "UnityEngine" ? 0 : 1).First();
            return t;
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList());

        static void CallAll(string method)
        {
            foreach (var b in Behaviours()) if (b.enabled && !b.destroyed) Call(b, method);
        }

        internal static object Call(MonoBehaviour b, string method, params object[] args)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        static void Report(Exception e)
        {
            Log.Add(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        // A non-kinematic body moves by its velocity; a move into a static collider is undone and stops it.
        // Colliders that start to overlap wake sleeping bodies, and a trigger tells the scripts of both sides.
        static void PhysicsStep()
        {
            // Unlike Unity, there is no gravity and no bounce or slide: only its velocity moves a
            // body.
            var colliders = objects.SelectMany(o => o.components.OfType<Collider>()).ToList();
            foreach (var body in objects.Select(o => o.rigidbody).Where(r => r && !r.isKinematic && r.velocity.sqrMagnitude > 0).ToList())
            {
                var t = body.transform;
                var before = t.position;
                t.position = before + body.velocity * Time.fixedDeltaTime;
                var own = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body);
                if (own.Any(c => colliders.Any(o => !o.isTrigger && o.attachedRigidbody == null && c.Overlaps(o))))
                {
                    t.position = before;
                    body.velocity = Vector3.zero;
                }
                else body.asleep = false;
            }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        // Only OnTriggerEnter is sent; Unity would also send OnTriggerStay and
                        // OnTriggerExit, and OnCollisionEnter for solid contacts, none of which
                        // happen here.
                        Tell(a, b);
                        Tell(b, a);
                    }
                    else
                    {
                        if (ra) ra.asleep = false;
                        if (rb) rb.asleep = false;
                    }
                }
            touching = now;
        }

        static void Tell(Collider side, Collider other)
        {
            var body = side.attachedRigidbody;
            var targets = body && body.gameObject != side.gameObject ? new[] { side.gameObject, body.gameObject } : new[] { side.gameObject };
            foreach (var go in targets)
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                    if (!b.destroyed) Call(b, "OnTriggerEnter", other);
        }
    }
}
