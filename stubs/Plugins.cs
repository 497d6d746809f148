// Stand-ins for small plug-ins: the cartoon explosion effect (RavingBots.CartoonExplosion), the
// analytics service (GameAnalyticsSDK) and the device clock (UnbiasedTime). Each prints or keeps
// what it was asked.
using System;
using UnityEngine;

namespace RavingBots.CartoonExplosion
{
	public class CartoonExplosionFX : MonoBehaviour
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
	}
}

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName) => Console.WriteLine("[analytics] " + eventName);
	}
}

public class UnbiasedTime
{
	static UnbiasedTime instance;
	public static UnbiasedTime Instance => instance ?? (instance = new UnbiasedTime());

	/// <summary>The device's clock.</summary>
	public DateTime Now() => DateTime.Now;
}
