// Stand-in for the Unity engine: Application (scene loads, quit, URLs), PlayerPrefs (a key/value
// file), Resources (text assets from disk and objects the driver registers), Debug and the
// attributes the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get; internal set; }

		// Records for the driver.
		public static bool quitCalled { get; private set; }
		public static List<string> openedURLs = new List<string>();

		static Application()
		{
			Reset();
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		// The load happens at the end of the current frame.
		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.RequestLoad(name);
		}

		// Like the engine, quitting writes the PlayerPrefs to disk.
		public static void Quit()
		{
			PlayerPrefs.Save();
			quitCalled = true;
			Engine.Raise("Quit");
		}

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Engine.Raise("OpenURL " + url);
		}

		internal static void Reset()
		{
			platform = RuntimePlatform.WindowsPlayer;
			targetFrameRate = -1;
			loadedLevelName = "";
			quitCalled = false;
			openedURLs.Clear();
		}
	}

	public static class PlayerPrefs
	{
		private static string filePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		private static Dictionary<string, object> values;   // null until read from the file

		// The file; setting it drops what was read, so the next read loads that file.
		public static string path
		{
			get { return filePath; }
			set
			{
				filePath = value;
				values = null;
			}
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					Load();
				return values;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		// One key a line: type, key and value separated by tabs, with \ escapes.
		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string value = pair.Value is float
					? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
					: Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			string folder = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			File.WriteAllText(filePath, text.ToString());
		}

		private static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(filePath))
				return;
			foreach (string line in File.ReadAllText(filePath).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				if (parts[0] == "int")
					values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[0] == "float")
					values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else
					values[key] = value;
			}
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
		}

		private static string Unescape(string s)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char next = s[++i];
					result.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next == 't' ? '\t' : next);
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}
	}

	public static class Resources
	{
		private static Dictionary<string, Object> registered = new Dictionary<string, Object>();
		private static Dictionary<string, TextAsset> read = new Dictionary<string, TextAsset>();

		// Driver: an object (a prefab, a texture) that Load gives back under that name.
		public static void Register(string name, Object obj)
		{
			registered[name] = obj;
		}

		// A registered object, else a text asset from the Resources folder next to the build
		// output (the name with no extension, .txt or .bytes), else null.
		public static Object Load(string name)
		{
			Object obj;
			if (registered.TryGetValue(name, out obj))
				return obj;
			TextAsset asset;
			if (read.TryGetValue(name, out asset))
				return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", name);
			foreach (string candidate in new string[] { file, file + ".txt", file + ".bytes" })
			{
				if (File.Exists(candidate))
				{
					asset = new TextAsset(File.ReadAllText(candidate));
					asset.name = Path.GetFileName(name);
					read[name] = asset;
					return asset;
				}
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation done = new AsyncOperation();
			done.isDone = true;
			return done;
		}

		internal static void Reset()
		{
			registered.Clear();
			read.Clear();
		}
	}

	public static class Debug
	{
		// Everything logged, for the driver.
		public static List<string> logs = new List<string>();

		public static void Log(object message)
		{
			string text = message == null ? "Null" : message.ToString();
			logs.Add(text);
			Engine.Raise("Log " + text);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	// No effect here.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
		}
	}
}
