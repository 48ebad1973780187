// The host's part of a start: it makes the first scene, the loading scene "UI" (EmptySceneStartGame
// with its GUITexture and three dots), runs frames at 30 fps and prints what the engine stand-in
// reports, and the dots as they blink.
using System;
using UnityEngine;

public static class Program
{
	private static GUITexture[] dots;

	public static void Main()
	{
		Engine.Report += line => Console.WriteLine("{0,5:0.00}s  {1}", Time.realtimeSinceStartup, line);
		Engine.RegisterScene("UI", BuildLoadingScene);
		Application.LoadLevel("UI");

		string shown = null;
		while (Time.realtimeSinceStartup < 3f)
		{
			Engine.Frame(1f / 30f);
			if (dots == null || dots[0] == null)
				continue;
			string now = "";
			foreach (GUITexture dot in dots)
				now += dot.enabled ? "o" : ".";
			if (now != shown)
				Console.WriteLine("{0,5:0.00}s  dots {1}", Time.realtimeSinceStartup, now);
			shown = now;
		}
	}

	private static void BuildLoadingScene()
	{
		GameObject loading = new GameObject("Loading");
		loading.AddComponent<GUITexture>();
		EmptySceneStartGame start = loading.AddComponent<EmptySceneStartGame>();
		dots = new GUITexture[3];
		for (int i = 0; i < 3; ++i)
		{
			GameObject dot = new GameObject("dot" + i);
			dot.transform.parent = loading.transform;
			dots[i] = dot.AddComponent<GUITexture>();
			dots[i].enabled = false;
		}
		start.dot = dots;
	}
}
