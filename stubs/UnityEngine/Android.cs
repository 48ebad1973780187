// Stand-in for the Unity engine: the Android Java bridge. There is no Java side here: the
// UnityPlayer class's static currentActivity is a plain activity whose calls are reported
// ("Android <method> <arguments>") and answer defaults: no time has passed since the app started,
// no ad is ready, and no purchase is ever paid (only a message sent to the game reports one).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		private readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Engine.Raise("Android " + (methodName + " " + string.Join(" ", args)).TrimEnd());
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (FieldType)(object)new AndroidJavaObject("activity");
			return default(FieldType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
