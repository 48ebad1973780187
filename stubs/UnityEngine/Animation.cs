// Stand-in for the Unity engine: legacy animation. Clips have a length and events; an Animation
// plays states by name, advancing their time each frame and calling the events' methods. No
// pose is computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Engine.Frame calls Animation.Advance for each enabled animation; each playing state moves
	/// its time on by the delta times its speed and hands back the events it passed, which Fire
	/// sends by reflection to the object's MonoBehaviours.
	/// </summary>
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Default;
		internal List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			events.Add(evt);
			events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public sealed class AnimationState
	{
		internal Animation owner;
		internal string stateName;
		internal AnimationClip stateClip;
		internal bool fresh;   // just started: an event at time 0 is still due
		private float timeValue;
		internal List<Transform> mixingTransforms = new List<Transform>();

		public bool enabled;   // playing
		public float speed = 1f;
		public int layer;
		public float weight;
		public WrapMode wrapMode;

		public string name { get { return stateName; } }
		public AnimationClip clip { get { return stateClip; } }
		public float length { get { return stateClip.length; } }

		public float time
		{
			get { return timeValue; }
			set
			{
				timeValue = value;
				fresh = false;
			}
		}

		// time / length: past 1 for a looping clip.
		public float normalizedTime
		{
			get { return length > 0f ? timeValue / length : 0f; }
			set { time = value * length; }
		}

		// Recorded only.
		public void AddMixingTransform(Transform mix)
		{
			mixingTransforms.Add(mix);
		}

		internal void Start()
		{
			enabled = true;
			weight = 1f;
			timeValue = 0f;
			fresh = true;
		}

		internal void Stop()
		{
			enabled = false;
			weight = 0f;
			timeValue = 0f;
			fresh = false;
		}

		// Moves the time on and gives back the events passed on the way (null for a clip without).
		internal List<AnimationEvent> Advance(float dt)
		{
			List<AnimationEvent> due = stateClip.events.Count > 0 ? new List<AnimationEvent>() : null;
			float len = length;
			float t0 = timeValue;
			float t1 = t0 + dt * speed;
			WrapMode mode = wrapMode;
			if (mode == WrapMode.Default)
				mode = owner.wrapMode;
			// PingPong runs forward lap after lap here, just like Loop, while Unity plays the clip
			// back and forth.
			if ((mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f)
			{
				// Each lap passed, in clip time.
				int first = (int)Math.Floor(t0 / len);
				int last = Math.Min((int)Math.Floor(t1 / len), first + 100);
				for (int lap = first; lap <= last; lap++)
				{
					float from = Math.Max(t0 - lap * len, 0f);
					float to = Math.Min(t1 - lap * len, len);
					Collect(due, from, to, lap > first || fresh);
				}
				timeValue = t1;
			}
			else if (mode == WrapMode.ClampForever)
			{
				Collect(due, t0, Math.Min(t1, len), fresh);
				timeValue = Math.Min(t1, len);
			}
			else
			{
				Collect(due, t0, Math.Min(t1, len), fresh);
				if (t1 >= len)
					Stop();
				else
					timeValue = t1;
			}
			fresh = false;
			return due;
		}

		private void Collect(List<AnimationEvent> due, float from, float to, bool fromIncluded)
		{
			if (due == null)
				return;
			foreach (AnimationEvent e in stateClip.events)
			{
				if ((e.time > from || (fromIncluded && e.time == from)) && e.time <= to)
					due.Add(e);
			}
		}
	}

	public sealed class Animation : Behaviour
	{
		[Serializable]
		private class Entry
		{
			public AnimationClip clip;
			public string name;
		}

		[SerializeField]
		private AnimationClip defaultClip;
		[SerializeField]
		private List<Entry> entries = new List<Entry>();

		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		private List<AnimationState> states;
		private Dictionary<string, AnimationState> byName;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set { defaultClip = value; }
		}

		// The states, made from the clips on first use (a copy makes its own).
		private List<AnimationState> States
		{
			get
			{
				MakeStates();
				return states;
			}
		}

		private void MakeStates()
		{
			if (states != null)
				return;
			states = new List<AnimationState>();
			byName = new Dictionary<string, AnimationState>();
			foreach (Entry e in entries)
				PutState(NewState(e.clip, e.name));
		}

		private AnimationState NewState(AnimationClip clip, string name)
		{
			AnimationState s = new AnimationState();
			s.owner = this;
			s.stateClip = clip;
			s.stateName = name;
			s.wrapMode = clip.wrapMode;
			return s;
		}

		// A state replaces one of the same name.
		private void PutState(AnimationState s)
		{
			AnimationState old;
			if (byName.TryGetValue(s.name, out old))
				states.Remove(old);
			states.Add(s);
			byName[s.name] = s;
		}

		// Driver: adds a clip under a name.
		public void AddClip(AnimationClip clip, string newName)
		{
			MakeStates();
			Entry e = new Entry();
			e.clip = clip;
			e.name = newName;
			entries.Add(e);
			PutState(NewState(clip, newName));
		}

		public AnimationState this[string name]
		{
			get
			{
				MakeStates();
				AnimationState s;
				return name != null && byName.TryGetValue(name, out s) ? s : null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
				{
					if (s.enabled)
						return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		// Plays the default clip.
		public bool Play()
		{
			if ((object)defaultClip == null)
				return false;
			if (this[defaultClip.name] == null)
				AddClip(defaultClip, defaultClip.name);
			return Play(defaultClip.name);
		}

		// Restarts the clip from 0 and stops the others on its layer.
		public bool Play(string name)
		{
			return Play(name, PlayMode.StopSameLayer);
		}

		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null)
				return false;
			StopOthers(s, mode);
			s.Start();
			return true;
		}

		public void CrossFade(string name)
		{
			CrossFade(name, 0.3f, PlayMode.StopSameLayer);
		}

		public void CrossFade(string name, float fadeLength)
		{
			CrossFade(name, fadeLength, PlayMode.StopSameLayer);
		}

		// The fade is instant: the others stop; a clip already playing keeps its time.
		public void CrossFade(string name, float fadeLength, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null)
				return;
			StopOthers(s, mode);
			if (!s.enabled)
				s.Start();
		}

		private void StopOthers(AnimationState keep, PlayMode mode)
		{
			foreach (AnimationState s in States)
			{
				if (s != keep && s.enabled && (mode == PlayMode.StopAll || s.layer == keep.layer))
					s.Stop();
			}
		}

		public void Stop()
		{
			foreach (AnimationState s in States)
				s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.Stop();
		}

		// No pose to apply here.
		public void Sample()
		{
		}

		internal override void EngineEnable()
		{
			if (playAutomatically && (object)defaultClip != null)
				Play();
		}

		// A frame: the playing states move on; the events passed call their methods.
		internal void Advance(float dt)
		{
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.enabled)
					continue;
				List<AnimationEvent> due = s.Advance(dt);
				if (due == null)
					continue;
				foreach (AnimationEvent e in due)
					Fire(e);
			}
		}

		private void Fire(AnimationEvent e)
		{
			foreach (Component c in gameObject.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b.destroyed)
					continue;
				System.Reflection.MethodInfo m = Engine.FindMethod(b.GetType(), e.functionName, 1);
				// When no behaviour has the method, the event is skipped silently here, while
				// Unity logs an error that the event has no receiver.
				if (m == null)
					continue;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					// Only string, float, int and AnimationEvent parameters are passed; Unity also
					// passes an Object parameter from objectReferenceParameter, which this stub's
					// AnimationEvent lacks.
					Type type = m.GetParameters()[0].ParameterType;
					if (type == typeof(string))
						args = new object[] { e.stringParameter };
					else if (type == typeof(float))
						args = new object[] { e.floatParameter };
					else if (type == typeof(int))
						args = new object[] { e.intParameter };
					else if (type == typeof(AnimationEvent))
						args = new object[] { e };
					else
						continue;
				}
				Engine.Invoke(b, m, args);
			}
		}
	}
}
