// Stand-in for Unity's object model (Object, GameObject, Component, Transform, RectTransform,
// MonoBehaviour), not Unity itself: only the members the game, the example and the tests call.
// Host.cs sends the messages and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;

        public override int GetHashCode() => base.GetHashCode();

        // Copies the object's whole GameObject with its children and components; every field that
        // referred inside the original (arrays and lists too) points at the copy.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Copy(source, map);
            foreach (Object copy in map.Values)
                for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(copy, Remap(field.GetValue(copy), map));
            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            root.transform.parentTransform = null;
            Host.roots.Add(root);
            Host.Activate(root);
            return (T)map[original];
        }

        static void Copy(GameObject source, Dictionary<Object, Object> map)
        {
            foreach (Object part in new List<Object>(source.components) { source })
            {
                // The clone copies every field, private and unserialized ones too, through
                // MemberwiseClone and the remap below; Unity copies only serialized fields and
                // leaves the rest at their defaults.
                var copy = (Object)part.MemberwiseClone();
                if (copy is MonoBehaviour behaviour)
                    behaviour.awoken = behaviour.started = false;
                map[part] = copy;
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, map);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is UI.Button.ButtonClickedEvent)
                return new UI.Button.ButtonClickedEvent();
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            // Destruction here is immediate and takes only a GameObject, so passing a component
            // throws InvalidCastException; Unity waits until after the current Update loop and,
            // given a component, removes just that component.
            var go = (GameObject)obj;
            if (go.transform.parentTransform is null)
                Host.roots.Remove(go);
            else
                go.transform.parentTransform.children.Remove(go.transform);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component component in go.components)
                component.destroyed = true;
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        public static void DontDestroyOnLoad(Object target) =>
            (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.kept = true;
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy);

        // A RectTransform takes the place of the Transform, as in Unity; add it before parenting.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform && components.Count > 0)
                components[0] = component;
            else
                components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
                if (component is T found)
                    return found;
            return null;
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            // Only a switch to active sends messages here; turning an object off sends no
            // OnDisable, unlike Unity.
            if (!wasActive && activeInHierarchy && Host.InScene(this))
                Host.Activate(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    // No rotation: a point's world position is the parent's position plus its scaled local position.
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;

        public Transform root => parentTransform is null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            if (parentTransform is null)
                Host.roots.Remove(gameObject);
            else
                parentTransform.children.Remove(this);
            // The local position is kept, so the world position moves with the new parent; Unity's
            // SetParent keeps the world position by default.
            parentTransform = newParent;
            if (newParent is null)
                Host.roots.Add(gameObject);
            else
                newParent.children.Add(this);
        }

        public int GetSiblingIndex() => parentTransform is null ? Host.roots.IndexOf(gameObject) : parentTransform.children.IndexOf(this);

        public void SetAsLastSibling()
        {
            // Root objects keep their order in this stub, while Unity moves a root to the end of
            // the scene's roots too.
            if (parentTransform is null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale, offset = point - position;
            return new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
    }
}
