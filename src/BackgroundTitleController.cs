/*
 * Plays the title intro: on first entry to the UI scene the background, bottom, top and hole
 * textures start hidden and oversized, and after StartAnimate, Update reveals them one stage at a
 * time. Each stage plays a sound, shrinks its texture just past zero to middleScale, returns it to
 * endScale, then sets the next stage's flag, which also starts a pause before that stage runs.
 * When the hole stage is done, UIController.StartMainMove is called once.
 */
using UnityEngine;

public class BackgroundTitleController : MonoBehaviour
{
	private const string		BG_FILE									= "background";
	
	private const string		LOW_BG_FILE							= "background_low";
	
	public GUITexture			titleBackground;
	
	public GUITexture			titleTop;
	
	public GUITexture			titleBottom;
	
	public GUITexture			titleHole;
	
	public GUITexture			backgroundTexture;
	
	public ParticleSystem		bulletParticle;	
	
	public AudioClip			enterClip;
	public AudioClip			gunClip;
	
	private Vector3				holeStarScale						= new Vector3(-0.05f, -0.05f, 0);
	
	/// <summary>
	/// Scale of the background, top and bottom textures on first entry.
	/// </summary>
	private Vector3				startScale							= new Vector3(2, 2, 0);
	
	/// <summary>
	/// Just below zero, so each texture overshoots before settling at endScale.
	/// </summary>
	private Vector3				middleScale							= new Vector3(-0.02f,-0.02f,0);
	
	private Vector3				endScale							= Vector3.zero;
	
	/// <summary>
	/// Lerp factor per elapsed second; at 3.5 it reaches 1 after about 0.29 s.
	/// </summary>
	private float				scaleSpeed							= 3.5f;
	
	
	private bool				startAnimate;
	
	private float				startTime;
	
	private bool				enterBackground;
	
	private bool				enterBottom;
	
	private bool				enterTop;
	
	private bool				enterHole;
	
	/// <summary>
	/// Shared by the background, bottom and top stages: false while heading to middleScale, true
	/// while returning to zero.
	/// </summary>
	private bool				inverseMove;

	
	private void Awake()
	{
		//최초로 Title Scene에 진입한 경우 true
		if(GlobalManager.firstEnterUIScene)
		{
			// Hidden until their stage; on later entries they keep their scene visibility and
			// scale.
			titleBackground.enabled								= titleTop.enabled								= titleBottom.enabled							= titleHole.enabled								= false;
		
			titleBackground.transform.localScale				= titleTop.transform.localScale					= titleBottom.transform.localScale				= startScale;
			
			titleHole.transform.localScale						= holeStarScale;
			var		pos													= bulletParticle.transform.position;
			// Scales x by the screen aspect over 800/480, so at 1280x720 x grows by about 1.067.
			bulletParticle.transform.position					= new Vector3(pos.x * Screen.width * 480 / Screen.height / 800, pos.y, pos.z );
		}
		inverseMove				= enterHole = enterTop = enterBottom = enterBackground				= false;
	}
	
	private void Start()
	{
		Texture2D	background;
		
		// Either dimension below 800x480 selects the low background.
		if(Screen.width < 800 || Screen.height < 480)
		{
			background = (Texture2D)Resources.Load(LOW_BG_FILE);
		}
		else
		{
			background = (Texture2D)Resources.Load(BG_FILE);
		}
		
		backgroundTexture.texture = background;		
	}
	
	private void Update()
	{
		// Only the first stage whose flag is set runs each frame; the hole stage alone falls
		// through to the final timer.
		if(!startAnimate)
		{
			return;
		}
		
		//background의 animation
		if(enterBackground)
		{
			if(!titleBackground.enabled)
			{
				titleBackground.enabled = true;
				
				// Background and hole swap the shared clip; bottom and top replay whichever clip
				// was set last.
				UIController.GetInstance().ChangeEnterSoundClip(enterClip);
				
				UIController.GetInstance().enterSound.Play();
			}
			
			if(!enterBottom)
			{
				if(!inverseMove)
				{					
					titleBackground.transform.localScale = Vector3.Lerp(titleBackground.transform.localScale, middleScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
					
					// Going from 2 toward -0.02, this fires once x drops below 0.03.
					if(titleBackground.transform.localScale.x - middleScale.x < 0.05f)
					{
						titleBackground.transform.localScale	= middleScale;
						
						inverseMove								= true;
						
						startTime								= Time.time;
						
						// Never restored, so the bottom, top and hole stages run at 7.
						scaleSpeed								*= 2.0f;
					}
				}
				else
				{
					titleBackground.transform.localScale = Vector3.Lerp(titleBackground.transform.localScale, endScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed));
					
					// Coming back from -0.02, this fires once x rises above -0.001.
					if(endScale.x - titleBackground.transform.localScale.x < 0.001f)
					{
						titleBackground.transform.localScale	= endScale;
					
						inverseMove								= false;
						
						startTime								= Time.time;
						
						// Ends the shrink; the else branch then waits 0.4 s before clearing
						// enterBackground so the bottom stage can run.
						enterBottom								= true;
					}
				}
			}
			else
			{
				if(Time.time - startTime > 0.4f)
				{
					enterBackground							= false;
					startTime								= Time.time;
				}
			}
			
			return;
		}
		else if(enterBottom)
		{
			if(!titleBottom.enabled)
			{
				titleBottom.enabled							= true;
				
				UIController.GetInstance().enterSound.Play();
			}
			
			if(!enterTop)
			{
				if(!inverseMove)
				{
					titleBottom.transform.localScale 		= Vector3.Lerp(titleBottom.transform.localScale, middleScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed ));
					
					if(titleBottom.transform.localScale.x - middleScale.x < 0.05f)
					{
						titleBottom.transform.localScale	= middleScale;
						
						inverseMove							= true;
						
						startTime							= Time.time;
					}
				}
				else
				{
					titleBottom.transform.localScale 		= Vector3.Lerp(titleBottom.transform.localScale, endScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed ));
					
					if(endScale.x - titleBottom.transform.localScale.x < 0.001f)
					{
						titleBottom.transform.localScale	= endScale;
					
						inverseMove							= false;
						
						startTime							= Time.time;
						
						enterTop							= true;
					}					
				}
			}
			else
			{
				// Bottom pauses only 0.002 s, so top follows almost at once.
				if(Time.time - startTime > 0.002f)
				{
					enterBottom						= false;
					startTime						= Time.time;
				}
			}
			
			return;
		}
		else if(enterTop)
		{
			if(!titleTop.enabled)
			{
				titleTop.enabled					= true;
				
				UIController.GetInstance().enterSound.Play();
			}
			
			if(!enterHole)
			{
				if(!inverseMove)
				{
					titleTop.transform.localScale 	= Vector3.Lerp(titleTop.transform.localScale, middleScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed ));
					
					if(titleTop.transform.localScale.x - middleScale.x < 0.05f)
					{
						titleTop.transform.localScale	= middleScale;
						
						inverseMove						= true;
						
						startTime						= Time.time;
					}
				}
				else
				{
					titleTop.transform.localScale 	= Vector3.Lerp(titleTop.transform.localScale, endScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed ));
					
					if(endScale.x - titleTop.transform.localScale.x < 0.001f)
					{
						titleTop.transform.localScale	= endScale;
					
						inverseMove						= false;
						
						startTime						= Time.time;
						
						enterHole						= true;
					}					
				}
			}
			else
			{
				if(Time.time - startTime > 0.4f)
				{
					enterTop						= false;
					startTime						= Time.time;
				}
			}
			
			return;
		}
		else if(enterHole)
		{
			if(!titleHole.enabled)
			{
				titleHole.enabled					= true;
				
				// The particle plays only with effects on; the gun sound always plays.
				if(GlobalManager.useEffects)
				{
					bulletParticle.Play();
				}
				
				UIController.GetInstance().ChangeEnterSoundClip(gunClip);
				
				UIController.GetInstance().enterSound.Play();
			}
			
			// Twice the doubled speed, so the factor grows by 14 per second.
			titleHole.transform.localScale 	= Vector3.Lerp(titleHole.transform.localScale, endScale, Mathf.Clamp01((Time.time - startTime) * scaleSpeed * 2.0f));
			
			if(endScale.x - titleHole.transform.localScale.x < 0.001f)
			{
				enterHole						= false;
				titleHole.transform.localScale	= endScale;
				startTime						= Time.time;
			}
		}	
		
		// startTime was last reset after top's pause or when the hole reached zero; 0.2 s later
		// the intro ends.
		if(Time.time - startTime > 0.2f)
		{
			startAnimate						= false;
			
			UIController.GetInstance().StartMainMove();
		}
	}
	
	/// <summary>
	/// Relies on the other stage flags being false, as Awake leaves them.
	/// </summary>
	public void StartAnimate()
	{
		startAnimate		= true;
		
		startTime			= Time.time;
		
		enterBackground		= true;
	}
	
	/// <summary>
	/// Clears the texture on all five GUITextures, including the loaded background.
	/// </summary>
	public void UnloadResource()
	{
		backgroundTexture.texture 	= titleBackground.texture 	= titleBottom.texture 	= titleTop.texture 	= titleHole.texture = null;
	}
}
