// Stand-in for the Unity engine's objects and player loop: GameObject, Component, Transform,
// MonoBehaviour, scene loading, and the frames that call Awake, Start, Update and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class HideInInspector : System.Attribute {
    }

    public class Object {
        /// <summary>
        /// Removes the object and its children at once and accepts only a GameObject; Unity delays
        /// destruction until the end of the frame and also destroys components.
        /// </summary>
        public static void Destroy (Object obj) {
            GameObject target = (GameObject) obj;
            Engine.objects.Remove(target);
            Engine.kept.Remove(target);
            foreach (Transform child in target.transform.children) {
                Destroy(child.gameObject);
            }
        }

        public static void DontDestroyOnLoad (Object target) {
            Engine.kept.Add((GameObject) target);
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public bool started;

        public Transform transform {
            get { return this.gameObject.transform; }
        }

        public T GetComponent<T> () {
            return this.gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T> () {
            return this.gameObject.GetComponentInChildren<T>();
        }
    }

    public class MonoBehaviour : Component {
        public void StartCoroutine (IEnumerator routine) {
            // As in the engine, the coroutine runs at once up to its first yield.
            if (routine.MoveNext()) {
                Engine.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
            }
        }
    }

    public class GameObject : Object {
        public string name;
        public Transform transform;
        public bool activeSelf = true;
        public List<Component> components = new List<Component>();

        public GameObject (string name) {
            this.name = name;
            this.transform = this.AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy {
            get { return this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Matches on the name only; Unity's Find also accepts a path such as a/b.
        /// </summary>
        public static GameObject Find (string name) {
            return Engine.objects.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);
        }

        /// <summary>
        /// Only sets the flag; Unity also sends OnEnable or OnDisable to the components.
        /// </summary>
        public void SetActive (bool value) {
            this.activeSelf = value;
        }

        public T GetComponent<T> () {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T> () {
            T found = this.GetComponent<T>();
            foreach (Transform child in this.transform.children) {
                if (found != null) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T AddComponent<T> () where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            this.components.Add(component);
            // While a scene is built, Awake waits until all its objects and fields are set.
            if (!SceneManagement.SceneManager.loading) {
                Engine.Call(component, "Awake");
            }
            return component;
        }
    }

    public class Transform : Component {
        public Transform parent;
        public List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position {
            get { return this.parent == null ? this.localPosition : this.parent.position + this.localPosition; }
            set { this.localPosition = this.parent == null ? value : value - this.parent.position; }
        }

        /// <summary>
        /// Keeps localPosition and leaves the old parent's child list as it was; Unity's SetParent
        /// keeps the world position by default and removes the child from its old parent.
        /// </summary>
        public void SetParent (Transform parent) {
            this.parent = parent;
            parent.children.Add(this);
        }

        public Transform FindChild (string name) {
            return this.children.FirstOrDefault(child => child.gameObject.name == name);
        }
    }

    public static class Engine {
        public static List<GameObject> objects = new List<GameObject>();
        public static HashSet<GameObject> kept = new HashSet<GameObject>();
        public static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

        // The engine calls these messages by name, public or not.
        public static void Call (Component component, string message) {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
            if (method != null) {
                method.Invoke(component, null);
            }
        }

        // One frame: Start for components not yet started, Update for every component of an active
        // object, then each coroutine one step; the mouse press or release lasts this frame only.
        public static void Frame () {
            List<Component> live = objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components).ToList();
            foreach (Component component in live.Where(component => !component.started)) {
                component.started = true;
                Call(component, "Start");
            }
            foreach (Component component in live) {
                Call(component, "Update");
            }
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> coroutine in coroutines.ToList()) {
                if (!objects.Contains(coroutine.Key.gameObject) || !coroutine.Value.MoveNext()) {
                    coroutines.Remove(coroutine);
                }
            }
            Input.buttonDown = false;
            Input.buttonUp = false;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        // Scene builders by build index; the host registers scene 0.
        public static List<System.Action> scenes = new List<System.Action>();
        public static bool loading;

        public static void LoadScene (int sceneBuildIndex) {
            Engine.objects.RemoveAll(obj => !Engine.kept.Contains(obj));
            int keptCount = Engine.objects.Count;
            loading = true;
            scenes[sceneBuildIndex]();
            loading = false;
            foreach (Component component in Engine.objects.Skip(keptCount).SelectMany(obj => obj.components).ToList()) {
                Engine.Call(component, "Awake");
            }
        }
    }
}
