// Stand-in for Unity's Android Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI) and the game's native plug-in behind it: each call prints and returns the default value; nobody is signed in. The plug-in's Main class keeps the two cloud save slots as two files in the cloud folder (Engine.CloudFolder; none: no cloud).
using System;
using System.IO;
using System.Text;
using StandIn;
using StandIn.Plugins;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected string className;

		public void CallStatic(string methodName, params object[] args)
		{
			Print(className, methodName, args);
			if (className.EndsWith(".Main")) CloudSlots.Call(methodName, args);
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

	// The plug-in's cloud save: saveData1/saveData2 write slot 1/2 (slot1.txt, slot2.txt in the cloud folder);
	// loadData answers on a later frame as the plug-in does, sending ProcessLoaded1 and ProcessLoaded2 with
	// each slot's text (empty when it holds nothing) to the object that holds PlayerPrefsUtil.
	static class CloudSlots
	{
		const string Receiver = "PlayerPrefsUtil";

		internal static void Call(string methodName, object[] args)
		{
			string folder = Engine.CloudFolder;
			if (folder == null) return;
			if (methodName == "saveData1" || methodName == "saveData2")
			{
				Directory.CreateDirectory(folder);
				File.WriteAllText(Slot(folder, methodName == "saveData1" ? 1 : 2), (string)args[0]);
			}
			else if (methodName == "loadData")
			{
				PluginDriver.NextFrame(() =>
				{
					Send("ProcessLoaded1", Read(Slot(folder, 1)));
					Send("ProcessLoaded2", Read(Slot(folder, 2)));
				});
			}
		}

		static string Slot(string folder, int n) { return Path.Combine(folder, "slot" + n + ".txt"); }

		static string Read(string path) { return File.Exists(path) ? File.ReadAllText(path) : ""; }

		// as UnitySendMessage: the message goes to the object of that name, if there is one
		static void Send(string methodName, string text)
		{
			GameObject go = GameObject.Find(Receiver);
			if (go == null) { Debug.Log("[Android] no object " + Receiver + " for " + methodName); return; }
			go.SendMessage(methodName, text);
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
