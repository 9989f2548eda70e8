/*
 * Stores the leaderboard in PlayerPrefs as base64 BinaryFormatter data whose binder admits only
 * Rank, Rank arrays, strings and primitives.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

static public class RanksData {
	static private BinaryFormatter formatter = new BinaryFormatter { Binder = new RankBinder() };

	private sealed class RankBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			var type = Type.GetType(typeName + ", " + assemblyName);
			if (type != null && (type == typeof(Rank) || type == typeof(Rank[]) || type == typeof(string) || type.IsPrimitive)) {
				return type;
			}
			throw new SerializationException("Unexpected type in ranks data");
		}
	}

	static public Rank[] GetRanks() {
		// The default "[]" is not valid base64, so a missing entry, like any decode or type
		// failure, yields an empty array.
		string data = PlayerPrefs.GetString("Ranks", "[]");

		try {
			var stream = new MemoryStream(Convert.FromBase64String(data));
			return (Rank[])(formatter.Deserialize(stream));
		} catch {
			return new Rank[0];
		}
	}

	static public void SetRanks(Rank[] ranks) {
		var stream = new MemoryStream();
		formatter.Serialize(stream, ranks);
		string data = Convert.ToBase64String(stream.ToArray());
		PlayerPrefs.SetString("Ranks", data);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Expects ranks sorted by descending score; the index counts entries scoring at least cur, so
	/// ties stay ahead. Scores {90, 70, 50}, cur 70, limit 3 give index 2: 50 is overwritten and 2
	/// returned.
	/// </summary>
	static public int UpdateRanks(Rank cur, ref Rank[] ranks, int limit) {
		var inserter = ranks.Count(r => r.score >= cur.score);
		// Below the limit the array grows by one, replacing the caller's reference.
		if (ranks.Length < limit) {
			Array.Resize(ref ranks, ranks.Length + 1);
			for (int i = ranks.Length - 1; i > inserter; --i) {
				ranks[i] = ranks[i - 1];
			}
			ranks[inserter] = cur;
			return inserter;
		} else {
			// A full board where every entry meets cur's score is unchanged and gives -1.
			if (inserter == ranks.Length) return -1;
			for (int i = ranks.Length - 1; i > inserter; --i) {
				ranks[i] = ranks[i - 1];
			}
			ranks[inserter] = cur;
			return inserter;
		}
			
	}
}
