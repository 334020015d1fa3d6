// Plain stand-in of the Unity engine's object model (objects, components, transforms, behaviours), written for these scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's object model. Equality and bool conversion treat a destroyed object as
	/// null. Components point to their owning GameObject and forward lookups and messages to it. A
	/// GameObject keeps its own Transform first in its component list. Creation, destruction,
	/// activation, coroutines, invokes and message delivery are handed to the static Engine class,
	/// which also holds the object and component lists that the Find methods search.
	/// </summary>
	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal bool m_live;
		[NonSerialized] string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object o)
		{
			// This is plain reference equality, so a destroyed object does not Equals null here,
			// unlike Unity, whose Equals follows the same destroyed-is-null rule as ==.
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Engine.Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			Engine.ScheduleDestroy(obj, t);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in Engine.s_components)
			{
				if (type.IsInstanceOfType(c) && c.m_go.activeInHierarchy)
				{
					return c;
				}
			}
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = Engine.s_components.FindAll(c => type.IsInstanceOfType(c) && c.m_go.activeInHierarchy);
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				arr.SetValue(found[i], i);
			}
			return (Object[])arr;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_go;
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_enabledState;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
		public bool active { get { return m_go.active; } set { m_go.active = value; } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() where T : Component { return m_go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_go.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_go.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					Engine.Refresh(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = (IEnumerator)Engine.FindMethod(GetType(), methodName, 0).Invoke(this, null);
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal int mode;		//0 next frame, 1 seconds, 2 fixed step, 3 another coroutine
		internal float wake;
		internal int frame;
		internal Coroutine inner;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] Transform m_transform;
		[NonSerialized] string m_tag = "Untagged";
		[NonSerialized] int m_layer;

		public GameObject() : this("GameObject")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_go = this;
			m_components.Add(m_transform);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in m_transform)
			{
				child.m_go.SetActiveRecursively(state);
			}
			SetActive(state);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T && !c.m_destroyed)
				{
					list.Add((T)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			list.AddRange(GetComponents<T>());
			foreach (Transform child in m_transform)
			{
				child.m_go.Collect(list, includeInactive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			m_components.Add(c);
			if (m_live)
			{
				Engine.Register(c);
				Engine.Activate(this, false);
			}
			return c;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// The clip and time are ignored, and an Animation on the object is only set to its rest
		/// pose, unlike Unity, which poses the object as the clip stands at that time.
		/// </summary>
		public void SampleAnimation(AnimationClip clip, float time)
		{
			Animation anim = GetComponent<Animation>();
			if (anim != null)
			{
				anim.SampleRestPose();
			}
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.s_objects)
			{
				if (go.m_tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Vector3 m_localPosition;
		[NonSerialized] internal Quaternion m_localRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_children).GetEnumerator();
		}

		public void Rotate(Vector3 eulerAngles)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}


	}
}
