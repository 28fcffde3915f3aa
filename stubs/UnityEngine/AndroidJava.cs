// Stand-in for Unity's Android Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI): each call prints and returns the default value; nobody is signed in.
using System;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected string className;

		public void CallStatic(string methodName, params object[] args)
		{
			Print(className, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Print(className, methodName, args);
			return default(T);
		}

		internal static void Print(string owner, string methodName, object[] args)
		{
			StringBuilder line = new StringBuilder("[Android] ").Append(owner).Append('.').Append(methodName).Append('(');
			for (int i = 0; args != null && i < args.Length; i++)
			{
				if (i > 0) line.Append(", ");
				if (args[i] is string) line.Append('"').Append(args[i]).Append('"');
				else line.Append(args[i] == null ? "null" : args[i].ToString());
			}
			Debug.Log(line.Append(')').ToString());
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { this.className = className; }
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name)
		{
			AndroidJavaObject.Print("JNI", "FindClass", new object[] { name });
			return IntPtr.Zero;
		}

		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig)
		{
			AndroidJavaObject.Print("JNI", "GetStaticFieldID", new object[] { name, sig });
			return IntPtr.Zero;
		}

		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID)
		{
			AndroidJavaObject.Print("JNI", "GetStaticIntField", null);
			return 0;
		}
	}
}
