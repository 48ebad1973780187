// Stand-in for the Unity engine: Time, Screen and Input, all set by whoever drives the frames
// (Engine.Frame moves the clocks; the driver sets the mouse, keys, axes and touches).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; set; }
		public static float deltaTime { get; set; }
		public static float realtimeSinceStartup { get; set; }   // unscaled, advanced by the frames
		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }

		static Time()
		{
			Reset();
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			realtimeSinceStartup = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 0.3333333f;
		}
	}

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }

		static Screen()
		{
			width = 800;
			height = 480;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		Menu = 319
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		private static bool[] held = new bool[3];
		private static bool[] heldBefore = new bool[3];
		private static bool[] down = new bool[3];
		private static bool[] up = new bool[3];
		private static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static Dictionary<string, float> axes = new Dictionary<string, float>();
		private static Touch[] currentTouches = new Touch[0];

		public static Vector3 mousePosition { get; set; }

		// Driver: hold or release a mouse button (0 left, 1 right, 2 middle).
		public static void SetMouseButton(int button, bool isHeld)
		{
			held[button] = isHeld;
		}

		// Driver: the key reads as pressed during the next frame.
		public static void PressKey(KeyCode key)
		{
			keysPressed.Add(key);
		}

		// Driver: the value GetAxis answers until set again.
		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		// Driver: the touches seen until set again.
		public static void SetTouches(params Touch[] touches)
		{
			currentTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		public static bool GetMouseButton(int button)
		{
			return held[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return down[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return up[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static int touchCount
		{
			get { return currentTouches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])currentTouches.Clone(); }
		}

		// The edges of this frame.
		internal static void BeginFrame()
		{
			for (int i = 0; i < held.Length; i++)
			{
				down[i] = held[i] && !heldBefore[i];
				up[i] = !held[i] && heldBefore[i];
				heldBefore[i] = held[i];
			}
			HashSet<KeyCode> swap = keysDown;
			keysDown = keysPressed;
			keysPressed = swap;
			keysPressed.Clear();
		}

		internal static void Reset()
		{
			for (int i = 0; i < held.Length; i++)
			{
				held[i] = false;
				heldBefore[i] = false;
				down[i] = false;
				up[i] = false;
			}
			keysPressed.Clear();
			keysDown.Clear();
			axes.Clear();
			currentTouches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
