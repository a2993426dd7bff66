using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh world: no objects, clocks at zero, empty PlayerPrefs and a GameManager
/// that has read them, as at a new start of the game. A test fails on any error the game logs.
/// </summary>
public abstract class GameTest : IDisposable {
	protected GameTest() {
		Host.Reset();
		PlayerPrefs.DeleteAll();
		FreshGameManager();
	}

	public virtual void Dispose() {
		Assert.Equal(0, Host.errors);
	}

	/// <summary>A GameManager built as at a new start of the game, reading what PlayerPrefs hold now.</summary>
	protected static GameManager FreshGameManager() {
		GameManager gm = (GameManager)Activator.CreateInstance(typeof(GameManager), true);
		typeof(GameManager).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, gm);
		return gm;
	}

	/// <summary>A part as a level holds it: a Disassemble with a mesh of the given vertex count.</summary>
	protected static Disassemble Part(string name, int vertices) {
		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[vertices] };
		go.AddComponent<BoxCollider>();
		return go.AddComponent<Disassemble>();
	}

	/// <summary>A part taken off as the game does: loosened, then off.</summary>
	protected static void TakeOff(Disassemble part) {
		part.OnDisassemble();
		part.OnDisassemble();
	}

	protected static AudioClip Clip(float seconds) {
		return AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);
	}

	/// <summary>What the game printed while the action ran (AchievementManager prints each unlock).</summary>
	protected static string Printed(Action action) {
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return printed.ToString();
	}
}
