// Stand-ins for the outside services the game talks to: the audio middleware's mix controller,
// the audio output, the advert network and the share sheet. They print what they were asked.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The audio middleware's mix: keeps each parameter's value.</summary>
public class AudioMixController : MonoBehaviour
{
	readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

	public void setParameterValue(string name, float value)
	{
		parameters[name] = value;
		Console.WriteLine("[mixer] " + name + " = " + value);
	}

	public float getParameterValue(string name) => parameters.TryGetValue(name, out float v) ? v : 0f;
}

/// <summary>The audio output: what would be heard is printed.</summary>
public static class AudioOutput
{
	public static readonly List<string> Played = new List<string>();

	public static void Play(string what)
	{
		Played.Add(what);
		Console.WriteLine("[sound] " + what);
	}
}

/// <summary>The advert network: an advert is asked for and the game shows its own placeholder.</summary>
public static class AdNetwork
{
	public static void Show(string placement) => Console.WriteLine("[ads] show " + placement);
}

/// <summary>The phone's share sheet.</summary>
public static class ShareSheet
{
	public static void Share(string text, string imagePath) =>
		Console.WriteLine("[share] " + text + (imagePath == null ? string.Empty : " image=" + imagePath));
}
