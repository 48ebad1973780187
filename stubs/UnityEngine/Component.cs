// Stand-in for the Unity engine: Component, Behaviour (enabled), MonoBehaviour and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;        // Awake has run (or the component needs none)
		internal bool enableCalled;  // OnEnable has run and OnDisable not yet: the component runs
		internal bool held;          // made while a scene is built: its life cycle waits

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transformComponent; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return owner.tag == tag;
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>();
		}

		public Animation animation { get { return owner.GetComponent<Animation>(); } }
		public AudioSource audio { get { return owner.GetComponent<AudioSource>(); } }
		public Collider collider { get { return owner.GetComponent<Collider>(); } }
		public GUIText guiText { get { return owner.GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return owner.GetComponent<GUITexture>(); } }
		public ParticleSystem particleSystem { get { return owner.GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return owner.GetComponent<Rigidbody>(); } }

		// Behaviours answer their enabled flag; other components are always on.
		internal virtual bool IsEnabled
		{
			get { return true; }
		}

		// What engine components do when they start or stop running.
		internal virtual void EngineEnable()
		{
		}

		internal virtual void EngineDisable()
		{
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool enabledFlag = true;

		// false: OnDisable and no more updates; true: OnEnable.
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				if (value)
					Engine.Activate(this);
				else
					Engine.Deactivate(this);
			}
		}

		internal override bool IsEnabled
		{
			get { return enabledFlag; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal int enabledPass;
		internal bool callsFound;
		internal Action updateCall;
		internal Action fixedUpdateCall;
		internal Action lateUpdateCall;

		// Runs the first step now; the rest after Update in the following frames.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.activeSelf || destroyed)
			{
				Engine.Error("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object waitingFor;
		internal int yieldFrame;
		internal float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}

	// Waits on scaled time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
