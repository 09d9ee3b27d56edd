// Stand-in for the Unity engine, which this machine lacks: not Unity itself, only the members the scripts call,
// the engine's calls of Awake, OnEnable, Start, Update and LateUpdate, and what a host needs to build a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// In this stub the bool test only checks for a null reference; Unity's also gives false
		/// for a destroyed object.
		/// </summary>
		public static implicit operator bool(Object exists) => exists is not null;
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Deactivating calls no OnDisable in this stub, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			activeSelf = value;
			if (!wasActive && activeInHierarchy)
				Engine.Enable(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (activeInHierarchy)
				Engine.Enable(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		/// <summary>
		/// Searches inactive children too, unlike Unity, whose GetComponentInChildren without
		/// arguments returns only components on active objects.
		/// </summary>
		public T GetComponentInChildren<T>() =>
			GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: setting it calls neither OnEnable nor OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
		internal bool awoken, started;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the local values.
		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

		public Vector3 position
		{
			get => parent ? parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition) : localPosition;
			set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value.x, value.y, value.z);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position), scale = lossyScale;
			return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}
	}

	public class RectTransform : Component
	{
		public Vector2 sizeDelta;
	}

	/// <summary>
	/// The player loop: the scene's objects, and the engine's calls into their behaviours, found by name.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Action> nextFrame = new List<Action>();

		internal static void Enable(GameObject gameObject)
		{
			foreach (Component component in gameObject.GetComponents<Component>())
				Enable(component);
			foreach (Transform child in gameObject.transform.children.Where(child => child.gameObject.activeSelf))
				Enable(child.gameObject);
		}

		internal static void Enable(Component component)
		{
			if (component is not Behaviour behaviour)
				return;
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Call(behaviour, "Awake");
			}
			if (behaviour.enabled)
				Call(behaviour, "OnEnable");
		}

		/// <summary>
		/// One frame: what waited for it, then Start once and Update for each live behaviour, then LateUpdate.
		/// </summary>
		public static void Frame(float deltaTime = 1f / 60)
		{
			Time.deltaTime = deltaTime;
			List<Action> due = nextFrame.ToList();
			nextFrame.Clear();
			due.ForEach(action => action());

			List<Behaviour> behaviours = objects.SelectMany(gameObject => gameObject.GetComponents<Behaviour>()).ToList();
			foreach (string method in new[] { "Update", "LateUpdate" })
			{
				foreach (Behaviour behaviour in behaviours.Where(behaviour => behaviour.enabled && behaviour.gameObject.activeInHierarchy))
				{
					if (!behaviour.started)
					{
						behaviour.started = true;
						Call(behaviour, "Start");
					}
					Call(behaviour, method);
				}
			}
			Input.lastMousePosition = Input.mousePosition;
			Input.scrollWheel = 0;
		}

		static void Call(Behaviour behaviour, string method) =>
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(behaviour, null);

		/// <summary>
		/// Empties the scene and sets the screen, pointer, platform and saved preferences back, for a new scene.
		/// </summary>
		public static void Clear()
		{
			objects.Clear();
			nextFrame.Clear();
			Input.mousePosition = Input.lastMousePosition = Vector3.zero;
			Input.mouseButtons[0] = Input.mouseButtons[1] = false;
			Input.touches = new Touch[0];
			Application.platform = Application.thisPlayer;
			Application.webCamAuthorized = Application.webCamAnswer = false;
			Application.openedURL = null;
			PlayerPrefs.ints.Clear();
		}
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class SerializeField : Attribute { }

	/// <summary>
	/// Does nothing in this stub: AddComponent never adds the required component, which Unity does.
	/// </summary>
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) { }
	}

	public class ExecuteInEditMode : Attribute { }
}
