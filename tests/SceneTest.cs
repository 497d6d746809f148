using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the game as the example joins it: the example's scene on a fresh save folder,
/// driven by the example's typed commands. A test ends with no error in the engine's log.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string save = Path.Combine(Path.GetTempPath(), "golf-test-" + Guid.NewGuid().ToString("N"));
	protected GameState state;

	protected SceneTest()
	{
		AudioOutput.Played.Clear();
		state = Scene.Load(save);
	}

	/// <summary>Quits and starts the example again on the same save folder.</summary>
	protected void Restart()
	{
		PlayerPrefs.Save();
		state = Scene.Load(save);
	}

	protected static string Run(params string[] lines)
	{
		string last = null;
		foreach (string line in lines)
		{
			last = Commands.Run(line);
			Assert.False(last.StartsWith("error"), line + " -> " + last);
		}
		return last;
	}

	protected static T Find<T>(int index = 0) where T : Component =>
		(T)Engine.SceneComponents(typeof(T)).Where(c => c.gameObject.activeInHierarchy).ElementAt(index);

	protected GameUI ui => state.gameUI;
	protected T Screen<T>() where T : Component => ((GameObject)typeof(GameUI).GetField(typeof(T).Name).GetValue(ui)).GetComponent<T>();

	protected void Write(string relativePath, string text)
	{
		string path = Path.Combine(save, relativePath);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	public void Dispose()
	{
		Assert.Empty(Engine.Errors);
		Directory.Delete(save, true);
	}
}
