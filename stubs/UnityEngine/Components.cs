// Stand-in for Unity's engine components: rendering (Camera, Renderer and kin, Material, Mesh,
// Sprite), audio, particles, the Animator, and physics without dynamics (colliders, Rigidbody,
// overlap events). Not Unity's code. Nothing is drawn or heard: these keep the state the scripts
// set, and the camera only projects points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Blank placeholder asset.</summary>
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Mesh : Object { public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one); }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material shared;
        bool ownCopy;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set { shared = value; ownCopy = false; } }
        /// <summary>The renderer's own copy of its material, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy) { shared = shared != null ? new Material(shared) : new Material(); ownCopy = true; }
                return shared;
            }
            set { shared = value; ownCopy = true; }
        }

        /// <summary>Enabled, active, and its position projects inside the screen in front of the main camera.</summary>
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
                Vector3 p = cam.WorldToScreenPoint(transform.position);
                return p.z > cam.nearClipPlane && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public int playCount { get; private set; }
        public void Play() => playCount++;
        public void Stop() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => playCount++;
    }

    /// <summary>
    /// Animator stand-in: no clips play, but the scene may give a trigger a clip length and an
    /// animation-event message (AddClip); SetTrigger then sends that message to the animator's
    /// object after the clip's length (divided by speed), standing for the clip's event. A clip
    /// added with a null trigger is the default state's, played each time the object becomes
    /// active. Deactivating the object or Rebind drops pending events.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, (float length, string message)> clips = new Dictionary<string, (float, string)>();
        readonly List<object> pending = new List<object>();
        public float speed { get; set; } = 1f;
        /// <summary>Every trigger set while the animator was playing, in order.</summary>
        public readonly List<string> triggers = new List<string>();

        public void AddClip(string trigger, float length, string eventMessage) => clips[trigger ?? ""] = (length, eventMessage);

        public void SetTrigger(string name)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            triggers.Add(name);
            Play(name);
        }

        public void Play(string state)
        {
            if (!clips.TryGetValue(state ?? "", out var clip) || clip.message == null || speed <= 0) return;
            pending.Add(Host.After(this, clip.length / speed, () => gameObject.SendMessage(clip.message)));
        }

        internal void PlayDefault() => Play("");

        public void Rebind()
        {
            foreach (object p in pending) Host.Cancel(p);
            pending.Clear();
        }
    }


    /// <summary>Pinhole camera: projects world points onto the screen from its transform and vertical fieldOfView.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        public static Camera main => Host.cameras.FirstOrDefault(c => c != null && c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera");

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(Screen.width / 2f + local.x / z * scale, Screen.height / 2f + local.y / z * scale, local.z);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public bool isKinematic { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        /// <summary>World-space axis-aligned bounds.</summary>
        public virtual Bounds bounds => BoxBounds(Vector3.zero, Vector3.zero);

        protected Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 w = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            Bounds b = bounds;
            return new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => BoxBounds(Vector3.zero, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds { get { float r = worldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2); } }
    }

    /// <summary>Its bounds are the shared mesh's bounds, which the scene gives.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public override Bounds bounds => sharedMesh == null ? BoxBounds(Vector3.zero, Vector3.zero) : BoxBounds(sharedMesh.bounds.center, sharedMesh.bounds.size);
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        /// <summary>The other body's object: its Rigidbody's object when it has one, else the collider's.</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
    }

    /// <summary>
    /// Overlap events without dynamics. Each fixed step, enabled colliders on active objects are
    /// tested by world bounds; a pair counts when at least one side has a Rigidbody and they are
    /// not on the same one. Trigger pairs get OnTriggerEnter/OnTriggerExit, solid pairs
    /// OnCollisionEnter/OnCollisionExit, sent to the collider's object and its Rigidbody's object.
    /// As in Unity, a collider disabled, deactivated or destroyed while touching sends no exit.
    /// </summary>
    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching.Clear();

        internal static void Simulate()
        {
            var live = Host.colliders.Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToList();
            var bodies = live.ToDictionary(c => c, c => c.attachedRigidbody);
            var box = live.ToDictionary(c => c, c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            var moving = live.Where(c => bodies[c] != null).ToList();
            foreach (Collider a in moving)
                foreach (Collider b in live)
                {
                    if (a == b || (bodies[b] != null && b.GetInstanceID() < a.GetInstanceID())) continue;
                    if (bodies[b] == bodies[a] && bodies[a] != null) continue;
                    if (Overlap(a, b, box[a], box[b])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            var old = touching;
            touching = now;
            foreach (var pair in now) if (!old.Contains(pair)) Send(pair, true);
            foreach (var pair in old) if (!now.Contains(pair) && box.ContainsKey(pair.Item1) && box.ContainsKey(pair.Item2)) Send(pair, false);
        }

        static bool Overlap(Collider a, Collider b, Bounds ba, Bounds bb)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return (ba.center - bb.center).magnitude <= sa.worldRadius + sb.worldRadius;
            if (a is SphereCollider s1) return SphereBox(ba.center, s1.worldRadius, bb);
            if (b is SphereCollider s2) return SphereBox(bb.center, s2.worldRadius, ba);
            return ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y && ba.min.z <= bb.max.z && ba.max.z >= bb.min.z;
        }

        static bool SphereBox(Vector3 c, float r, Bounds b)
        {
            Vector3 p = new Vector3(Mathf.Clamp(c.x, b.min.x, b.max.x), Mathf.Clamp(c.y, b.min.y, b.max.y), Mathf.Clamp(c.z, b.min.z, b.max.z));
            return (p - c).sqrMagnitude <= r * r;
        }

        static void Send((Collider a, Collider b) pair, bool enter)
        {
            if (pair.a.isTrigger || pair.b.isTrigger)
            {
                string m = enter ? "OnTriggerEnter" : "OnTriggerExit";
                Deliver(pair.a, m, pair.b);
                Deliver(pair.b, m, pair.a);
            }
            else
            {
                string m = enter ? "OnCollisionEnter" : "OnCollisionExit";
                Vector3 point = pair.b.destroyed ? pair.a.transform.position : pair.b.ClosestPoint(pair.a.transform.position);
                var contacts = new[] { new ContactPoint { point = point } };
                Deliver(pair.a, m, new Collision { collider = pair.b, contacts = contacts });
                Deliver(pair.b, m, new Collision { collider = pair.a, contacts = contacts });
            }
        }

        static void Deliver(Collider to, string message, object argument)
        {
            if (to.destroyed) return;
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Host.Message(mb, message, argument);
        }
    }
}
