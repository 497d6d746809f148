// Stand-in for the game's server (PrileZoNetwork): courses and votes kept in a folder,
// persistentDataPath/server/. votes/ID.txt holds "up down" for a level id; shared/ID.txt are
// shared courses that can be downloaded; test/ID.txt are courses awaiting players' votes.
// A run is given its courses by placing files there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PrileZoNetwork
{
	public static class Server
	{
		static string Folder(string part) => Path.Combine(Application.persistentDataPath, "server", part);

		public static void GetVotes(int levelId, out int up, out int down)
		{
			up = down = 0;
			string file = Path.Combine(Folder("votes"), levelId + ".txt");
			if (!File.Exists(file)) return;
			string[] parts = File.ReadAllText(file).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 2) { int.TryParse(parts[0], out up); int.TryParse(parts[1], out down); }
		}

		/// <summary>A positive value adds up-votes, a negative one down-votes.</summary>
		public static void AddVote(int levelId, int value)
		{
			GetVotes(levelId, out int up, out int down);
			if (value > 0) up += value; else down -= value;
			Directory.CreateDirectory(Folder("votes"));
			File.WriteAllText(Path.Combine(Folder("votes"), levelId + ".txt"), up + " " + down);
			Console.WriteLine("[server] vote " + value + " for level " + levelId);
		}

		/// <summary>The ids and texts of shared courses ("shared") or of courses awaiting votes ("test").</summary>
		public static List<KeyValuePair<int, string>> Courses(string kind)
		{
			var found = new List<KeyValuePair<int, string>>();
			if (!Directory.Exists(Folder(kind))) return found;
			foreach (string file in Directory.GetFiles(Folder(kind), "*.txt").OrderBy(f => f, StringComparer.Ordinal))
				if (int.TryParse(Path.GetFileNameWithoutExtension(file), out int id))
					found.Add(new KeyValuePair<int, string>(id, File.ReadAllText(file)));
			return found.OrderBy(kv => kv.Key).ToList();
		}
	}
}
