// Stand-in for the Unity engine's scripting API (UnityEngine): objects, components, transforms,
// behaviours and the small value types, attributes and services that the game's scripts call.
// Unity itself is not to be had; the frame loop that drives these lives in Engine.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>The components of type T on active objects of the scene, in the order they were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>Makes the object in the current scene, with a Transform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Deactivating stops the coroutines of every behaviour that is no longer active.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) Engine.StopInactiveCoroutines();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Adding a RectTransform to a new object puts it in place of the plain Transform.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine at once up to its first yield, unless the object is inactive; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
            return new Coroutine();
        }
    }

    /// <summary>Position only: no rotation or scale. A child keeps its offset from its parent.</summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }

        /// <summary>Keeps the world position, as Unity's default does.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Animator : Component
    {
        public readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string parameter, bool value) => parameters[parameter] = value;
        public void SetTrigger(string parameter) => parameters[parameter] = true;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate : YieldInstruction
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random(1);

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => min >= max ? min : generator.Next(min, max);

        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public enum KeyCode
    {
        Alpha1,
        Escape,
        Space
    }

    /// <summary>The host sets axes and held buttons or keys between frames.</summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> held = new HashSet<string>();
        private static HashSet<string> heldLastFrame = new HashSet<string>();
        private static HashSet<string> pressedThisFrame = new HashSet<string>();

        public static void SetAxis(string axis, float value) => axes[axis] = value;

        public static void SetButton(string button, bool isHeld)
        {
            if (isHeld) held.Add(button);
            else held.Remove(button);
        }

        public static void SetKey(KeyCode key, bool isHeld) => SetButton(key.ToString(), isHeld);

        public static float GetAxis(string axis) => axes.TryGetValue(axis, out float value) ? value : 0;
        public static bool GetButton(string button) => held.Contains(button);
        public static bool GetButtonDown(string button) => pressedThisFrame.Contains(button);
        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key.ToString());

        internal static void NextFrame()
        {
            pressedThisFrame = new HashSet<string>(held.Except(heldLastFrame));
            heldLastFrame = new HashSet<string>(held);
        }
    }
}
