using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using Xunit;

// The engine stand-in is one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does (the host's scene builders, the engine loop), in a new save
/// folder, with the game's static state as a new process has it; captures what it prints.
/// </summary>
public static class GameRun
{
	public static StringWriter Log;

	public static string RepoRoot { get { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..")); } }

	static string ThisFile([CallerFilePath] string path = "") { return path; }

	/// <summary>Starts the game at a scene (Intro, as the program does), with the server folder given (default stubs/server) and the cloud folder (default none).</summary>
	public static void Start(string scene = "Intro", string server = null, string save = null, string cloud = null)
	{
		Engine.SavePath = save ?? Directory.CreateTempSubdirectory("game-save-").FullName;
		Engine.ServerFolder = server ?? Path.Combine(RepoRoot, "stubs", "server");
		Engine.CloudFolder = cloud;
		Engine.Reset();
		UnityEngine.Random.InitState(0);
		DG.Tweening.DOTween.defaultTimeScaleIndependent = false;
		ResetStatics(typeof(Level).Assembly);
		ResetStatics(typeof(LevelScene).Assembly);
		// the ads plug-in's client and events are its statics, as a new process has them
		foreach (FieldInfo f in typeof(EasyMobile.Advertising).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
		Log = new StringWriter();
		Console.SetOut(Log);
		Program.RegisterScenes();
		Engine.Start(scene);
	}

	public static void Run(float seconds) { Engine.RunSeconds(seconds); }

	/// <summary>Runs frames until the condition holds, at most the given game seconds; true if it held.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < (int)(seconds * 60f); i++)
		{
			if (condition()) return true;
			Engine.Step();
		}
		return condition();
	}

	/// <summary>A tap now (screen pixels, origin lower left), run for a few frames.</summary>
	public static void Tap(float x = 540f, float y = 300f)
	{
		Engine.QueueTap(Time.unscaledTime, x, y);
		Engine.RunSeconds(0.1f);
	}

	public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	/// <summary>Runs a static constructor again (the runtime runs it only once by itself).</summary>
	static void RunAgain(ConstructorInfo cctor)
	{
		DynamicMethod m = new DynamicMethod("cctor", null, Type.EmptyTypes, cctor.DeclaringType.Module, true);
		ILGenerator il = m.GetILGenerator();
		il.Emit(OpCodes.Call, cctor);
		il.Emit(OpCodes.Ret);
		((Action)m.CreateDelegate(typeof(Action)))();
	}

	/// <summary>Every static field of the game's own classes back to what a new process holds.</summary>
	static void ResetStatics(Assembly assembly)
	{
		foreach (Type type in assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition || type.Namespace == "StandIn") continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsLiteral) continue;
				try { f.SetValue(null, f.FieldType.IsValueType ? RuntimeHelpers.GetUninitializedObject(f.FieldType) : null); } catch (FieldAccessException) { }
			}
			if (type.TypeInitializer != null) RunAgain(type.TypeInitializer);
		}
	}
}
