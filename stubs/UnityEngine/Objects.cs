// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// Searches inactive GameObjects and disabled components too, while Unity's
		/// FindObjectOfType returns only active objects.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in GameObject.registry)
			{
				if (go is T self)
					return self;
				foreach (Component c in go.components)
					if (c is T found)
						return found;
			}
			return null;
		}

		/// <summary>
		/// Removes the object at once and leaves the reference non-null; Unity destroys it at the
		/// end of the frame, after which the reference compares equal to null.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
			{
				go.transform.parent = null;
				GameObject.Unregister(go);
			}
			else if (obj is Component c && !(c is Transform) && c.gameObject != null)
			{
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour mb)
					mb.coroutines.Clear();
			}
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> registry = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		private readonly Transform ownTransform;

		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			registry.Add(this);
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
		}

		public Transform transform { get { return ownTransform; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parent)
					if (!t.gameObject.activeSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T));
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T found)
					return found;
			return default(T);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in registry)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>For the host: the live GameObjects in creation order.</summary>
		public static IList<GameObject> GetAll() { return registry.AsReadOnly(); }

		internal static void Unregister(GameObject go)
		{
			registry.Remove(go);
			foreach (Component c in go.components)
				if (c is MonoBehaviour mb)
					mb.coroutines.Clear();
			for (int i = 0; i < go.transform.childCount; i++)
				Unregister(go.transform.GetChild(i).gameObject);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
			set
			{
				if (gameObject != null)
					gameObject.name = value;
				else
					base.name = value;
			}
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public MonoBehaviour() { }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(routine);
			if (FrameLoop.StepCoroutine(co))
				coroutines.Add(co);
			return co;
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// A plain value: a child does not follow its parent here, while in Unity a child's world
		/// position moves with its parent.
		/// </summary>
		public Vector3 position { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
	}

	/// <summary>Handle of a running coroutine: a stack of enumerators (nested ones on top).</summary>
	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly int startFrame = Time.frameCount;
		internal float wakeAt;
		internal bool done;

		internal Coroutine(IEnumerator routine) { stack.Push(routine); }
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
