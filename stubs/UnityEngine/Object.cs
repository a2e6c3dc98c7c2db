// Stand-in for the Unity engine: objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		[NonSerialized] internal bool destroyed;

		public virtual string name { get; set; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return o != null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component from && !(from is Transform)) {
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			return map[original];
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.activeSelf = source.activeSelf;
			map[source] = copy;
			Transform from = source.transform, to = copy.transform;
			to.parent = parent;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[from] = to;
			foreach (Component component in source.components.Skip(1)) {
				map[component] = copy.AddComponent(component.GetType());
			}
			foreach (Transform child in from.children) {
				Clone(child.gameObject, to, map);
			}
			return copy;
		}

		// Copies what Unity would serialize; references into the copied hierarchy point at the copies.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Every field not marked NonSerialized is copied, private ones included, and
					// anything other than arrays and engine objects is shared with the original;
					// Unity's Instantiate copies only public or SerializeField fields of
					// serializable types and gives the clone its own copies of lists and
					// serializable classes.
					if (field.IsNotSerialized) {
						continue;
					}
					object value = field.GetValue(from);
					if (value is Array array) {
						array = (Array)array.Clone();
						for (int i = 0; i < array.Length; i++) {
							if (array.GetValue(i) is Object element && map.TryGetValue(element, out Object mapped)) {
								array.SetValue(mapped, i);
							}
						}
						value = array;
					} else if (value is Object reference && map.TryGetValue(reference, out Object mapped)) {
						value = mapped;
					}
					field.SetValue(to, value);
				}
			}
		}

		public static void Destroy(Object obj, float t = 0F) {
			Engine.destroys.Add(new KeyValuePair<double, Object>(Engine.time + t, obj));
		}

		/// <summary>
		/// Destroying a lone component only sets the flag, with no OnDestroy message, while Unity
		/// sends OnDestroy to a destroyed behaviour that was awake; here only a destroyed
		/// GameObject sends it, to its awoken behaviours.
		/// </summary>
		internal virtual void MarkDestroyed() {
			destroyed = true;
		}
	}

	public class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component>();
		public int layer;
		public bool activeSelf { get; internal set; } = true;

		public GameObject(string name = "GameObject") {
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(typeof(Transform));
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
			// behaviours when its active state changes.
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			Engine.components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : Component {
			if (!activeInHierarchy) {
				return null;
			}
			T found = GetComponent<T>();
			foreach (Transform child in transform.children) {
				found = found ?? child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		internal override void MarkDestroyed() {
			destroyed = true;
			foreach (Component component in components) {
				component.MarkDestroyed();
				if (component is MonoBehaviour behaviour && behaviour.awoken) {
					behaviour.SendMessage("OnDestroy");
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.MarkDestroyed();
			}
		}
	}

	public class Component : Object {
		[NonSerialized] GameObject owner;

		public GameObject gameObject {
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform {
			get { return gameObject.transform; }
		}

		public Rigidbody rigidbody {
			get { return GetComponent<Rigidbody>(); }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component {
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal double resumeAt;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(coroutine);
			Engine.Resume(coroutine);
			return coroutine;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine coroutine in Engine.coroutines) {
				coroutine.done |= coroutine.owner == this;
			}
		}

		// Messages are found by name, private ones included, as Unity does.
		internal void SendMessage(string message, params object[] args) {
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) {
				return;
			}
			try {
				method.Invoke(this, args);
			} catch (TargetInvocationException e) {
				Console.WriteLine(e.InnerException);
			}
		}
	}

	public class Transform : Component {
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		internal Vector3 lossyScale {
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		internal Vector3 TransformPoint(Vector3 point) {
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set {
				localPosition = parent == null ? value
					: Vector3.Scale(Quaternion.Inverse(parent.rotation) * (value - parent.position), Vector3.Inverse(parent.lossyScale));
			}
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public Transform Find(string name) {
			return children.FirstOrDefault(child => child.name == name);
		}
	}
}
