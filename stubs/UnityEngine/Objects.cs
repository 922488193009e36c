// Stand-in for the Unity engine, not the engine itself: the scene's objects and components,
// holding only the members that the project calls. It draws nothing; example/ runs the frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }
    }

    public class GameObject : Object
    {
        // Every object of the loaded scenes, in the order they were made.
        public static List<GameObject> all = new List<GameObject>();

        public string tag = "Untagged";
        public bool activeSelf = true;
        public bool dontDestroyOnLoad;
        public Transform transform;
        private List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            return all.Find(o => o.name == name && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(c => c is T);
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale;

        // A child's position follows its parent's.
        public Vector3 position
        {
            // This stub only adds parents' positions and ignores localScale and rotation, whereas
            // Unity scales and rotates a child's offset by its parents.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// This stub casts the target to GameObject, so a component argument throws here, whereas
        /// Unity keeps the component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).dontDestroyOnLoad = true;
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        public bool enabled = true;
        public int sortingOrder;
    }

    public class Collider2D : Component
    {
    }

    // A box centred on its object.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (GameObject o in GameObject.all) {
                BoxCollider2D box = o.GetComponent<BoxCollider2D>();
                Vector3 p = o.transform.position;
                if (box != null && o.activeInHierarchy && System.Math.Abs(point.x - p.x) <= box.size.x / 2 && System.Math.Abs(point.y - p.y) <= box.size.y / 2)
                    return box;
            }
            return null;
        }
    }
}
