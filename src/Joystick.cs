/*
 * An on-screen pad on its own GUITexture, read from the touches. A touch that begins on the pad
 * is latched; position follows it, clamped to the pad (-1..1 on each axis), until it ends or is
 * cancelled. tapCount is above zero while the pad is held. As a lock button (auto-aim) the pad
 * only fires and its position stays at zero; unlocked it is a stick. The pads of a scene are
 * enumerated once, so that a finger held by one pad is not taken by another; RestartEnumerate
 * forgets them when the scene is left.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour
{
	private static Joystick[] joysticks;

	[HideInInspector] public Vector2 position = Vector2.zero;
	[HideInInspector] public int tapCount = 0;
	[HideInInspector] public int latchedFinger = -1;

	private bool lockButton = false;
	private Rect touchZone;
	private Vector2 guiCenter;
	private Boundary guiBoundary = new Boundary();

	void Start()
	{
		guiTexture.enabled = GlobalManager.showPAD;

		touchZone = guiTexture.GetScreenRect();
		guiCenter = new Vector2(touchZone.x + touchZone.width / 2, touchZone.y + touchZone.height / 2);
		guiBoundary.min = new Vector2(-touchZone.width / 2, -touchZone.height / 2);
		guiBoundary.max = new Vector2(touchZone.width / 2, touchZone.height / 2);
	}

	public static void RestartEnumerate()
	{
		joysticks = null;
	}

	public void ChangeToLockButton()
	{
		lockButton = true;
		position = Vector2.zero;
	}

	public void ChangeToUnlockButton()
	{
		lockButton = false;
	}

	/// <summary>
	/// Releases the pad: no finger, no tap, position back to the centre.
	/// </summary>
	public void OnResume()
	{
		position = Vector2.zero;
		tapCount = 0;
		latchedFinger = -1;
	}

	void Update()
	{
		if (joysticks == null)
		{
			joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
		}

		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.touches[i];

			if (latchedFinger == -1 && touch.phase == TouchPhase.Began && InZone(touch.position) && !LatchedByOther(touch.fingerId))
			{
				latchedFinger = touch.fingerId;
				tapCount = 1;
			}

			if (touch.fingerId != latchedFinger)
			{
				continue;
			}

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				OnResume();
			}
			else if (!lockButton)
			{
				float x = Mathf.Clamp(touch.position.x - guiCenter.x, guiBoundary.min.x, guiBoundary.max.x);
				float y = Mathf.Clamp(touch.position.y - guiCenter.y, guiBoundary.min.y, guiBoundary.max.y);
				position = new Vector2(x / guiBoundary.max.x, y / guiBoundary.max.y);
			}
		}
	}

	private bool InZone(Vector2 point)
	{
		return point.x > touchZone.x && point.x < touchZone.x + touchZone.width && point.y > touchZone.y && point.y < touchZone.y + touchZone.height;
	}

	private bool LatchedByOther(int fingerId)
	{
		for (int i = 0; i < joysticks.Length; ++i)
		{
			if (joysticks[i] != this && joysticks[i].latchedFinger == fingerId)
			{
				return true;
			}
		}
		return false;
	}
}
