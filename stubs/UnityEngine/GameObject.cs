// Stand-in for the Unity engine: GameObject, a named holder of components with its own active
// flag (the old per-object meaning of `active`), a tag and a layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeSelf = true;
		internal bool asset;          // a prefab kept out of the world (Engine.BuildPrefab)
		internal bool dontDestroy;    // survives scene loads (on roots)
		private string tagName = "Untagged";
		private int layerIndex;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Engine.AddObject(this);
			transformComponent = (Transform)AddComponent(typeof(Transform), false);
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public string tag
		{
			get { return tagName; }
			set { tagName = value; }
		}

		public int layer
		{
			get { return layerIndex; }
			set { layerIndex = value; }
		}

		// This object's own flag only; children keep theirs.
		public bool active
		{
			get { return activeSelf; }
			set { Engine.SetActive(this, value); }
		}

		// Sets this object and all its descendants, then runs their OnEnable/OnDisable.
		public void SetActiveRecursively(bool state)
		{
			Engine.SetActiveRecursively(this, state);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T), true);
		}

		public Component AddComponent(Type componentType)
		{
			return AddComponent(componentType, true);
		}

		internal Component AddComponent(Type componentType, bool wake)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			Engine.AddComponent(c);
			if (wake)
				Engine.Wake(c);
			return c;
		}

		// The first component that is a T (subclasses and interfaces too), or null.
		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
					return (T)(object)c;
			}
			return default(T);
		}

		// Depth first through this object and its descendants, active objects only.
		public T GetComponentInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(this, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(this, found, false);
			return found.ToArray();
		}

		private static bool Collect<T>(GameObject go, List<T> found, bool firstOnly)
		{
			if (go.activeSelf)
			{
				foreach (Component c in go.components)
				{
					if (c is T && !c.destroyed)
					{
						found.Add((T)(object)c);
						if (firstOnly)
							return true;
					}
				}
			}
			foreach (Transform child in go.transformComponent.children.ToArray())
			{
				if (Collect(child.gameObject, found, firstOnly) && firstOnly)
					return true;
			}
			return false;
		}

		// The first active object with the tag, in creation order.
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects)
			{
				if (!go.destroyed && go.activeSelf && go.tagName == tag)
					return go;
			}
			return null;
		}

		// Calls the named method (any visibility) on every MonoBehaviour of this object.
		public void SendMessage(string methodName)
		{
			Engine.Send(this, methodName, null);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, new object[] { value });
		}
	}
}
