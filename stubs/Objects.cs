// Stand-in for the Unity engine, which can't run here: its scene of GameObjects, components and
// transforms, holding only the members that the car scripts and their host call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Anything in the scene.</summary>
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>Takes a component off its GameObject, or a GameObject with its children out of the scene, at once.</summary>
		public static void Destroy(Object obj)
		{
			if (obj is Component component)
				component.gameObject.m_Components.Remove(component);
			else if (obj is GameObject gameObject)
			{
				gameObject.transform.parent = null;
				foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
					GameObject.s_Scene.Remove(t.gameObject);
			}
		}

		/// <summary>Every live GameObject or component of type T in the scene.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			GameObject.s_Scene.SelectMany(g => g.m_Components.Prepend<Object>(g)).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_Scene = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		bool m_ActiveSelf = true;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			s_Scene.Add(this);
		}

		public Transform transform { get; }

		public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Activating wakes the scripts on this object and below that have not had their Awake yet.</summary>
		public void SetActive(bool value)
		{
			m_ActiveSelf = value;
			foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>())
				script.Wake();
		}

		/// <summary>Adds a component; a script on an active object has its Awake at once.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			m_Components.Add(component);
			if (component is MonoBehaviour script && activeInHierarchy)
				script.Wake();
			return component;
		}

		public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

		/// <summary>The components of type T on this object and on every descendant, inactive ones only if asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => !includeInactive && !activeInHierarchy ? new T[0] :
			m_Components.OfType<T>().Concat(transform.m_Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		/// <summary>The first component of type T on this object or on its nearest ancestor that has one.</summary>
		public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		bool m_Awoken;

		/// <summary>Calls the script's Awake, private or not, once.</summary>
		internal void Wake()
		{
			if (m_Awoken)
				return;
			m_Awoken = true;
			GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	/// <summary>Place and turn of an object, relative to its parent; no scale.</summary>
	public class Transform : Component
	{
		Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }

		public Vector3 position
		{
			get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
			set => localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
		}

		public Quaternion rotation
		{
			get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
			set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		public Vector3 forward => rotation * new Vector3(0, 0, 1);
		public Vector3 right => rotation * new Vector3(1, 0, 0);
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 point) => position + rotation * point;

		/// <summary>Children in the order they were attached.</summary>
		public Transform GetChild(int index) => m_Children[index];

		/// <summary>Setting it keeps the world position and rotation.</summary>
		public Transform parent
		{
			get => m_Parent;
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				m_Parent?.m_Children.Remove(this);
				m_Parent = value;
				value?.m_Children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}
	}
}
