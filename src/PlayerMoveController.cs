/*
 * Turns player input into movement and facing directions on a MovementMotor every frame. On
 * Android it reads two on-screen joysticks; elsewhere it reads the keyboard axes and aims at the
 * mouse cursor projected onto a plane. Awake caches the camera, the joysticks and the
 * PlayerController, whose dead, win and fail flags freeze movement. When auto-aim is on, facing is
 * cleared only while the PlayerController allows turning. StartMoveTutorial arms a timer that ends
 * the move tutorial through OperationTutorial once enough moving time has built up.
 */
using UnityEngine;

public class PlayerMoveController : MonoBehaviour
{
	public MovementMotor motor ;
	
	private Transform character;
	
	private Joystick joystickLeft;
	private Joystick joystickRight;
	
	private Camera mainCamera;
	
	private GameObject joystickRightGO;
	
	/// <summary>
	/// Horizontal plane one unit above the character along its up vector, built once in Awake. The
	/// mouse ray is cut against it to find the aim point, so the plane keeps its starting height
	/// even if the character later moves up or down.
	/// </summary>
	private Plane playerMovementPlane;
	
	/// <summary>
	/// Static, so the array found on Android is shared by every instance of this component.
	/// </summary>
	private static Joystick[] joysticks;
	
	private PlayerController pc;
	
	private bool inMoveTutorial = false;
	private float tutorialMoveTime;
	
	private OperationTutorial operationTutorial;
	
	void Awake()
    {
		character = transform;
		
		motor.movementDirection = Vector3.zero;
		motor.facingDirection = Vector3.zero;
		
		mainCamera = Camera.main;
		
		if (!character)
        {
			character = transform;
		}
		
		if (Application.platform == RuntimePlatform.Android)
        {
			// The first two Joystick objects returned become left (move) and right (aim). At least
			// two must exist, or the indexing below throws.
			joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
			
			joystickLeft = joysticks[0];
			joystickRight = joysticks[1];
		}
		
		playerMovementPlane = new Plane(character.up, character.position + character.up);
		
		pc = GetComponent<PlayerController>();
	}
	
	/// <summary>
	/// The joysticks follow this component's enabled state, so they stop taking input while
	/// movement is switched off.
	/// </summary>
	void OnDisable()
    {
		if (joystickLeft)
        {
			joystickLeft.enabled = false;
		}
		
		if (joystickRight)
        {
			joystickRight.enabled = false;
		}
	}
	
	void OnEnable()
    {	
		if (joystickLeft)
        {
			joystickLeft.enabled = true;
		}
		
		if (joystickRight)
        {
			joystickRight.enabled = true;
		}
	}
	
	void Update()
    {	
	
		if (pc.isDead || pc.isWin || pc.isFail)
        {
			// Only movement is zeroed here; facing keeps whatever value it last had.
			motor.movementDirection = Vector3.zero;
			return;
		}
		
		if (Application.platform == RuntimePlatform.Android)
        {
			// Stick x maps to world X and stick y to world Z, so movement is always along world
			// axes, whatever the camera's angle.
			motor.movementDirection = joystickLeft.position.x * Vector3.right + joystickLeft.position.y * Vector3.forward;
			
			if (!GameController.GetInstance().autoAim)
            {
				motor.facingDirection = joystickRight.position.x * Vector3.right + joystickRight.position.y * Vector3.forward;
			}
			else if (pc.canTurnDirection)
            {
				motor.facingDirection = Vector3.zero;
			}
			
			if (inMoveTutorial && operationTutorial)
            {
				// Time is added only on frames with nonzero stick input. The Android threshold is
				// 3 seconds, against 2 seconds for keyboard.
				if (Mathf.Abs(joystickLeft.position.x) > float.Epsilon || Mathf.Abs(joystickLeft.position.y) > float.Epsilon)
                {
					tutorialMoveTime += Time.deltaTime;
				}
				if (tutorialMoveTime > 3f)
                {
					// Clearing the flag and the reference makes the tutorial stop call happen
					// once.
					operationTutorial.StopMoveTutorail();
					inMoveTutorial = false;
					operationTutorial = null;
				}
			}
			
		}
		else
        {
			motor.movementDirection = Input.GetAxis("Horizontal") * Vector3.right + Input.GetAxis("Vertical") * Vector3.forward;
			
			if (!GameController.GetInstance().autoAim)
            {
				var mWorldPos = ScreenPointToWorldPointOnPlane(Input.mousePosition, playerMovementPlane, mainCamera);
				
				// The aim point minus the character position, flattened to y = 0. Example: the
				// mouse hits (5,1,2) with the character at (2,0,2), giving a facing of (3,0,0).
				motor.facingDirection = mWorldPos - character.position;
				motor.facingDirection.y = 0f;
			}
			else if (pc.canTurnDirection)
            {
				motor.facingDirection = Vector3.zero;
			}
			
			if (inMoveTutorial && operationTutorial)
            {
				if (Mathf.Abs(motor.movementDirection.x) > float.Epsilon || Mathf.Abs(motor.movementDirection.z) > float.Epsilon)
                {
					tutorialMoveTime += Time.deltaTime;
				}
				if (tutorialMoveTime > 2f)
                {
					operationTutorial.StopMoveTutorail();
					inMoveTutorial = false;
					operationTutorial = null;
				}
			}
		}
	}
	
	static Vector3 PlaneRayIntersection (Plane plane, Ray ray)
    {
		float dist = 0.0f;
		// The hit flag is not checked; the point is taken at whatever distance Raycast reports.
		plane.Raycast (ray, out dist);
		return ray.GetPoint (dist);
	}
	
	static Vector3 ScreenPointToWorldPointOnPlane (Vector3 screenPoint, Plane plane, Camera camera)
    {
		// Set up a ray corresponding to the screen position
		Ray ray = camera.ScreenPointToRay (screenPoint);
		// Find out where the ray intersects with the plane
		return PlaneRayIntersection (plane, ray);
	}
	
	/// <summary>
	/// Resets the accumulated time, so every call starts a fresh count that Update then checks
	/// against its threshold.
	/// </summary>
	public void StartMoveTutorial(OperationTutorial operationTutorial)
    {
		tutorialMoveTime = 0;
		inMoveTutorial = true;
		this.operationTutorial = operationTutorial;
	}
}
