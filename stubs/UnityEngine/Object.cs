// Stand-in for the Unity engine's object model: objects, components, the hierarchy and the
// placeholders that stand for scenes and art that are not shipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // Unity's rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyLater(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Engine.Clone(source, parent);
            copy.name = source.name + "(Clone)";
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool blank;
        internal bool keep;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => !o.destroyed && o.name == name && o.activeInHierarchy);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
            // A missing built-in component is added and returned, unlike Unity, where GetComponent
            // gives null and adds nothing.
            return found ?? (Engine.IsBuiltIn(type) ? AddComponent(type) : null);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponentsInChildren<T>().FirstOrDefault();
            // The same holds here: a missing built-in component is added rather than null
            // returned.
            return found != null || !Engine.IsBuiltIn(typeof(T)) ? found : (T)(object)AddComponent(typeof(T));
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy)
            {
                found.AddRange(GetComponents<T>());
                foreach (Transform child in transform.children.ToList())
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.Added(component);
            return component;
        }
    }

    public abstract class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal virtual Component CloneTo(GameObject target)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            return copy;
        }
    }

    public abstract class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Engine.FindMethod(GetType(), methodName);
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutines(c => c == routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(c => c.owner == this);
        }
    }

    public sealed class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// position and localPosition are separate fields that never update each other, unlike
        /// Unity, where each follows from the other and from the parents.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation;

        // A blank that the stand-in made is given an empty parent when one is asked for.
        public Transform parent
        {
            get
            {
                if (parentTransform == null && gameObject.blank)
                {
                    SetParent(Engine.Blank("GameObject", null).transform);
                }
                return parentTransform;
            }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            // An index past the last child makes blank children until it exists, unlike Unity,
            // which throws for a child out of bounds.
            while (children.Count <= index)
            {
                Engine.Blank("GameObject", this);
            }
            return children[index];
        }

        public Transform Find(string childName)
        {
            // A child that isn't found comes back as a new blank of that name, unlike Unity, where
            // Find returns null.
            Transform found = children.FirstOrDefault(t => t.gameObject.name == childName);
            return found ?? Engine.Blank(childName, this).transform;
        }
    }
}
