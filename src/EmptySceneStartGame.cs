/*
 * Shows a loading screen that uses a low-resolution background below 800x480 and blinks three dots
 * in turn. Without the loadKitchen flag it starts loading "newUI" at once. With the flag it waits
 * 2 s, then loads "kitchen" and clears the flag.
 */
using UnityEngine;
using System.Collections;

public class EmptySceneStartGame : MonoBehaviour 
{
	private const string BG_FILE = "loading";
	private const string LOW_BG_FILE = "loading_low";

	public GUITexture[] dot;

	private float startTime;
	
	private float startShowTime;
	
	private int index = 0;
	
	private float showSpeed = 0.5f;

	private void Start ()
	{
		// Use low res textures when screen resolution is low
		Texture2D bg = null;
		if(Screen.width < 800 || Screen.height < 480)
		{
			bg = Resources.Load(LOW_BG_FILE) as Texture2D;
		}
		else
		{
			bg = Resources.Load(BG_FILE) as Texture2D;
		}
		guiTexture.texture = bg;

		if(!GlobalManager.loadKitchen)
		{
			StartCoroutine(LoadUIScene());
			GlobalManager.inMainGame = false;
		}
		else
		{
			GlobalManager.inMainGame = true;
		}

		startTime = startShowTime = Time.realtimeSinceStartup;

		for(int i = 0; i < 3; ++i)
		{
			dot[i].enabled = false;
		}
		
		index = 0;
	}

	private void Update()
	{
		// A tick every 0.5 s shows one more dot, and the tick after the third hides them all: dots
		// appear at 0.5, 1.0 and 1.5 s and clear at 2.0 s.
		if(Time.realtimeSinceStartup - startShowTime > showSpeed)
		{
			if(index >= 3)
			{
				for(int i = 0; i < 3; ++i)
				{
					dot[i].enabled = false;
				}
				
				index = 0;
			}
			else
			{
				dot[index].enabled = true;
				index++;
			}
			
			startShowTime = Time.realtimeSinceStartup;
		}

		// Clearing the flag keeps the kitchen load from being started again on later frames.
		if(Time.realtimeSinceStartup - startTime > 2.0f && GlobalManager.loadKitchen)
		{
			StartCoroutine(LoadKitchenScene());
			GlobalManager.loadKitchen = false;
		}
	}

	private IEnumerator LoadUIScene()
	{
		AsyncOperation async = Application.LoadLevelAsync("newUI");
		yield return async;
	}

	private IEnumerator LoadKitchenScene()
	{
		AsyncOperation async = Application.LoadLevelAsync("kitchen");
		yield return async;
	}
}
