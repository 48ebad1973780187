using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine world, an empty save and the game's statics as at launch.
/// </summary>
public abstract class GameTest : IDisposable
{
	private static Dictionary<FieldInfo, object> launch;

	private readonly string prefsPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

	protected GameTest()
	{
		Engine.Reset();
		PlayerPrefs.path = prefsPath;
		if (launch == null)
		{
			launch = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GlobalManager).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition)
					continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!field.IsLiteral && !field.IsInitOnly)
						launch[field] = Fresh(field.GetValue(null));
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> entry in launch)
			entry.Key.SetValue(null, Fresh(entry.Value));
	}

	/// <summary>
	/// A copy of a launch value that the game may fill in place (lists and arrays).
	/// </summary>
	private static object Fresh(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value is IList list && value.GetType().IsGenericType)
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list)
				copy.Add(item);
			return copy;
		}
		return value;
	}

	/// <summary>
	/// The calls that reach the Android side from now on, as the stand-in reports them.
	/// </summary>
	protected static List<string> AndroidCalls()
	{
		List<string> calls = new List<string>();
		Engine.Report += line => { if (line.StartsWith("Android ")) calls.Add(line.Substring(8)); };
		return calls;
	}

	/// <summary>
	/// A script that threw during the test fails it, as the engine would have logged the error.
	/// </summary>
	public void Dispose()
	{
		File.Delete(prefsPath);
		Assert.Empty(Engine.exceptions);
	}
}
