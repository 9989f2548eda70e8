/*
 * Tracks the active input layer: panels push their name on enable and pop on disable, and only the
 * top layer's Update responds.
 */
using System.Collections.Generic;

static public class InputStack {
	static private Stack<string> layers = new Stack<string>();

	static public void Push(string layer)
	{
		layers.Push(layer);
	}

	static public void Pop()
	{
		layers.Pop();
	}

	static public bool Check(string layer)
	{
		// With nothing pushed the top is null, so Check(null) is true then.
		return layer == (layers.Count == 0 ? null : layers.Peek());
	}

	static public string Current {
		get { return layers.Count == 0 ? null : layers.Peek(); }
	}
}
