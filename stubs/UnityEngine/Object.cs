// A stand-in for the Unity engine, written for this project: objects, components and the
// transform hierarchy, with Instantiate cloning as Unity's serializer does and Destroy deferred
// to the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Object
    {
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            if (o)
            {
                Engine.destroyQueue.Add(o);
            }
        }

        /// <summary>
        /// Only game objects are searched here, so a component type such as Rigidbody finds
        /// nothing, unlike Unity, which also returns the active components of that type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type) => Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy && type.IsInstanceOfType(o)).ToArray();

        static GameObject Owner(Object o) => o is GameObject g ? g : ((Component)o).gameObject;

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform source = Owner(original).transform;
            return Instantiate(original, source.position, source.rotation, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T clone = Instantiate(original, Vector3.zero, Quaternion.identity, parent);
            Transform source = Owner(original).transform, made = Owner(clone).transform;
            made.localPosition = source.localPosition;
            made.localRotation = source.localRotation;
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        /// <summary>
        /// Clones the object with its children: each component a fresh instance with its public
        /// fields copied, references into the original's hierarchy pointed at the clone's.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject root = Owner(original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(root, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map));
                    }
                }
            }
            copy.name = root.name + "(Clone)";
            copy.transform.parent = parent;
            copy.transform.localScale = root.transform.localScale;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name) { tag = from.tag, layer = from.layer };
            to.SetActive(from.activeSelf);
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (Component c in from.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var made = (Component)Activator.CreateInstance(c.GetType());
                made.gameObject = to;
                to.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in from.transform)
            {
                GameObject made = CloneTree(child.gameObject, map);
                made.transform.parent = to.transform;
                made.transform.localPosition = child.localPosition;
                made.transform.localRotation = child.localRotation;
                made.transform.localScale = child.localScale;
            }
            return to;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var made = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    made.Add(Remap(item, map));
                }
                return made;
            }
            return value;
        }

        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }

        /// <summary>
        /// A new object is in the scene; the host makes it a prefab with Engine.Prefab.
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// The component is only attached here. Unity runs Awake during AddComponent when the
        /// object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var made = new T { gameObject = this };
            components.Add(made);
            return made;
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            if (activeInHierarchy && !Engine.Send(this, methodName, null, true) && options == SendMessageOptions.RequireReceiver)
            {
                Console.WriteLine($"SendMessage {methodName} has no receiver!");
            }
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => !o.destroyed && o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Schedule(this, methodName, time, repeatRate);

        public void CancelInvoke(string methodName) => Engine.timers.RemoveAll(t => t.owner == (object)this && t.name == methodName);

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 localPos, scale = Vector3.one;
        Quaternion localRot = Quaternion.identity;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => scale; set => scale = value; }

        public Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPos);
            set
            {
                if (parentTransform == null)
                {
                    localPos = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale, p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPos = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale, as in Unity.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                scale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(float x, float y, float z) => localRot = localRot * Quaternion.Euler(x, y, z);

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }
}
