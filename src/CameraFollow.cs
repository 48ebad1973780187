/*
 * Places the camera relative to a target each frame, choosing one mode by priority: interlude,
 * tutorial pan, end-of-game close-up, revive return or plain follow. The public view methods pick
 * the mode by setting flags and the time it started. A random shake is then added on top of
 * whichever mode ran. In physics steps a ray toward the target swaps the material of a cullable
 * object in the way and restores it once the way is clear.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	
		public Transform target;
		/// <summary>
		/// Clamp limits are read in this order: index 0 is the largest z, 1 the largest x, 2 the
		/// smallest z and 3 the smallest x.
		/// </summary>
		public float[] bounds;
		public Vector3 distance;

		[SerializeField]
    	public float shakeTime;
     	[SerializeField]
    	public float shakeRange = 0.2f;
     	public float healthShakeTime;
     	public float healthShakeRange = 0.1f;
     	
     	public GUITexture deathShadow;
     	private Vector3 deathShadowStartSize = new Vector3 (4.0f, 4.0f, -1);
     	private Vector3 deathShadowEndSize = new Vector3 (1, 1, -1);

		private float scale;

		private bool setShake;
		private bool setHealthShake;
		private bool gameEnd;
		private bool gameRevive;
		
		private bool tutorialMove;
		private float tutorialMoveSpeed = 0.2f;
		private float deadTime;
		private float shakeStartTime;
		private float healthShakeStartTime;
		private float tutorialMoveStartTime;
		
		private RaycastHit hitInfo;
		private ChangeMaterial cullingMaterial;
		private int cullableLayer;
		
		private AudioSource backgroundMusic;

		void Start()
		{
			scale = 1.0f;
			setShake = false;
		 	gameEnd = false;
		 	gameRevive = false;
		 	tutorialMove = false;
		 	
		 	cullingMaterial = null;
		 	cullableLayer = 1 << LayerMask.NameToLayer("Cullable");
		 	
		 	deathShadow.enabled = false;
		 	
		 	backgroundMusic = GameController.GetInstance().backgroundMusic;
		}

		void Update()
		{
			if( GameController.GetInstance().needInterlude )
			{
				// The interlude view sits at 0.6 of the usual offset, clamped to bounds and placed
				// without smoothing.
				Vector3 pos = target.position - distance * scale * 0.6f;
				
				if( pos.z > bounds[0] )
					pos.z = bounds[0];

				if( pos.x > bounds[1] )
					pos.x = bounds[1];
				
				if( pos.z < bounds[2] )
					pos.z = bounds[2];

				if( pos.x < bounds[3] )
					pos.x = bounds[3];
				
				transform.position = pos;
			}
			else if( tutorialMove )
			{
				Vector3 pos = target.position - distance * scale;
				
				if( pos.z > bounds[0] )
					pos.z = bounds[0];

				if( pos.x > bounds[1] )
					pos.x = bounds[1];
				
				if( pos.z < bounds[2] )
					pos.z = bounds[2];

				if( pos.x < bounds[3] )
					pos.x = bounds[3];
					
				// Uses real time, so the pan runs whatever the game's time scale is; at speed 0.2
				// the blend factor reaches 1 after 5 seconds.
				transform.position = Vector3.Lerp( transform.position, 
					pos
					, Mathf.Clamp01(( Time.realtimeSinceStartup - tutorialMoveStartTime ) * tutorialMoveSpeed) );
				
				// The pan ends once x and z are within 0.05 of the clamped goal; GameController is
				// told only once, because the flag is cleared here.
				if( Mathf.Abs(transform.position.x - pos.x) < 0.05f )
					if( Mathf.Abs(transform.position.z - pos.z) < 0.05f )
					{
						tutorialMove = false;
						GameController.GetInstance().OnTutorialCameraSetted();
					}
			}
			else if( gameEnd )
			{
				// The end view closes in to 0.45 of the offset and is not clamped to bounds.
				Vector3 pos = target.position - distance * 0.45f;

				transform.position = Vector3.Lerp( transform.position,
					pos, Mathf.Clamp01( (Time.time - deadTime) * 0.1f ) );
				
				// Music fades toward silence during the first 0.3 seconds; after that, every frame
				// calls the win or fail music.
				if(Time.time-deadTime < 0.3f)
				{
					backgroundMusic.volume = Mathf.Clamp01( Mathf.Lerp( backgroundMusic.volume, 0.0f, Mathf.Clamp01( (Time.time - deadTime) * 1.0f ) ) );
				}
				else
				{
					if( GameController.GetInstance().isWin )
						AudioController.GetInstance().PlayWinMusic();
					else
						AudioController.GetInstance().PlayFailMusic();
				}
				
				deathShadow.transform.localScale = Vector3.Lerp( deathShadow.transform.localScale,
					deathShadowEndSize, Mathf.Clamp01( ( Time.time - deadTime ) * 0.05f ) );
			}
			else if( gameRevive )
			{
				Vector3 pos = target.position - distance * scale;
				
				if( pos.z > bounds[0] )
					pos.z = bounds[0];

				if( pos.x > bounds[1] )
					pos.x = bounds[1];
				
				if( pos.z < bounds[2] )
					pos.z = bounds[2];

				if( pos.x < bounds[3] )
					pos.x = bounds[3];
					
				transform.position = Vector3.Lerp( transform.position, 
					pos, Mathf.Clamp01( (Time.time-deadTime) * 0.5f ) );
				
				if( !GameController.GetInstance().isWin )
				{
					deathShadow.transform.localScale = Vector3.Lerp( deathShadow.transform.localScale,
						deathShadowStartSize, Mathf.Clamp01( ( Time.time - deadTime ) * 0.5f ) );
				}
				
				// Revive finishes once the camera is less than 0.1 below the goal height; it then
				// hands control back and hides the shadow.
				if( pos.y - transform.position.y < 0.1f )
				{
					gameRevive = false;
					GameController.GetInstance().StopStartAnimation();
					deathShadow.enabled = false;
				}
			}
			else
			{
				Vector3 pos = target.position - distance * scale;

				if( pos.z > bounds[0] )
					pos.z = bounds[0];

				if( pos.x > bounds[1] )
					pos.x = bounds[1];
				
				if( pos.z < bounds[2] )
					pos.z = bounds[2];

				if( pos.x < bounds[3] )
					pos.x = bounds[3];
					
				transform.position = pos;
			}
			
			
			// Each active shake adds a fresh random offset of up to its range on every axis for
			// its duration from the last call; the health shake runs on its own and can add on
			// top.
			if( setShake && Time.time < shakeStartTime + shakeTime)
				transform.position = 
					transform.position + 
					new Vector3(
						Random.Range(-shakeRange, shakeRange),
						Random.Range(-shakeRange, shakeRange), 
						Random.Range(-shakeRange, shakeRange) );
			else if( setShake && Time.time >= shakeTime + shakeStartTime )
				setShake = false;
			
			if( setHealthShake && Time.time < healthShakeStartTime + healthShakeTime)
				transform.position = 
					transform.position + 
					new Vector3(
						Random.Range(-healthShakeRange, healthShakeRange),
						Random.Range(-healthShakeRange, healthShakeRange), 
						Random.Range(-healthShakeRange, healthShakeRange) );
			else if( setHealthShake && Time.time > healthShakeStartTime + healthShakeTime)
				setHealthShake = false;
		}
		
		void FixedUpdate()
		{
			// The ray starts 30 units behind the camera and points at the target; when nothing is
			// hit, hitInfo has no transform.
			Physics.Raycast( transform.position - transform.forward * 30, 
				target.position - transform.position,
				out hitInfo, 100, cullableLayer );
			
			// Only one object is swapped at a time: a different object in the way is not changed
			// until the current one is recovered.
			if(hitInfo.transform && cullingMaterial==null)
			{
				cullingMaterial = hitInfo.transform.GetComponent<ChangeMaterial>();
				cullingMaterial.Change();
			}
			else if(hitInfo.transform==null && cullingMaterial)
			{
				cullingMaterial.Recover();
				cullingMaterial = null;
			}
		}
		
		public void ResetView()
		{
			gameEnd = false;
			gameRevive = true;
			deadTime = Time.time;
		}
		
		public void SpecialView()
		{
			gameEnd = true;
			gameRevive = false;
			deadTime = Time.time;
			deathShadow.enabled = true;
		}
		
		/// <summary>
		/// Does not clear gameRevive, but Update checks gameEnd first, so the end view takes over.
		/// </summary>
		public void SpecialView(Transform other)
		{
			gameEnd = true;
			deadTime = Time.time;
			target = other;
			deathShadow.enabled = true;
		}
		
		public void SetTutorialViewTarget( Transform tutorialTarget )
		{
			tutorialMove = true;
			target = tutorialTarget;
			tutorialMoveStartTime = Time.realtimeSinceStartup;
			setShake = false;
		}
		
		public void Shake()
		{
			// Ignored while the tutorial pan runs; starting a pan also cancels any shake.
			if( tutorialMove )
				return;
			
			shakeStartTime = Time.time;
			setShake = true;
		}
		
		public void HealthShake()
		{
			healthShakeStartTime = Time.time;
			setHealthShake = true;
		}
}
