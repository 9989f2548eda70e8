// Stand-in for the JSONObject helper that the game calls: only objects of string and int fields,
// written out as real JSON with escaped strings. No registry serves the original.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject {
	public enum Type { OBJECT }

	private readonly List<string> fields = new List<string>();

	public JSONObject(Type type) {
	}

	public void AddField(string name, string value) {
		fields.Add(JsonSerializer.Serialize(name) + ":" + JsonSerializer.Serialize(value));
	}

	public void AddField(string name, int value) {
		fields.Add(JsonSerializer.Serialize(name) + ":" + value);
	}

	public override string ToString() {
		return "{" + string.Join(",", fields) + "}";
	}
}
