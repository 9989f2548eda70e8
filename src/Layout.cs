/*
 * Extension methods that cut a Rect into strips or shrink and center it. HSplit and VSplit share
 * CalcSlices, which turns the size list into running end coordinates that the loops turn back into
 * rects; the Eq variants fill a uniform list and delegate.
 */
using UnityEngine;

static public class Layout {
	/// <summary>
	/// Positive entries are fixed lengths; zero and negative ones are weights sharing the leftover
	/// length. The caller's array is overwritten with cumulative ends clamped to end: begin 0, end
	/// 100, {20, -1, -3} gives scale -20 and ends {20, 40, 100}.
	/// </summary>
	private static void CalcSlices(float[] slices, float begin, float end) {
		float psum = 0f, nsum = 0f;
		foreach (var i in slices) {
			if (i > 0f) {
				psum += i;
			} else {
				nsum += i;
			}
		}
		var scale = Mathf.Max(0, end - begin - psum) / nsum;
		for (int i = 0; i < slices.Length; ++i) {
			var slice = slices[i];
			begin += slice > 0f ? slice : slice * scale;
			slices[i] = Mathf.Min(begin, end);
		}
	}

	public static Rect[] HSplit(this Rect rect, params float[] slices)
	{
		CalcSlices(slices, rect.xMin, rect.xMax);

		var ret = new Rect[slices.Length];
		float begin = rect.xMin;
		for (int i = 0; i < slices.Length; ++i) {
			ret[i] = new Rect(begin, rect.y, slices[i] - begin, rect.height);
			begin = slices[i];
		}
		return ret;
	}

	public static Rect[] VSplit(this Rect rect, params float[] slices)
	{
		CalcSlices(slices, rect.yMin, rect.yMax);

		var ret = new Rect[slices.Length];
		float begin = rect.yMin;
		for (int i = 0; i < slices.Length; ++i) {
			ret[i] = new Rect(rect.x, begin, rect.width, slices[i] - begin);
			begin = slices[i];
		}
		return ret;
	}

	public static Rect[] HSplitEq(this Rect rect, int count, float spacing = -1) {
		var slices = new float[count];
		for (int i = 0; i < count; ++i) {
			slices[i] = spacing;
		}
		return rect.HSplit(slices);
	}

	public static Rect[] VSplitEq(this Rect rect, int count, float spacing = -1) {
		var slices = new float[count];
		for (int i = 0; i < count; ++i) {
			slices[i] = spacing;
		}
		return rect.VSplit(slices);
		
	}

	public static Rect Pad(this Rect rect, float bw, float bh)
	{
		// A negative value is a fraction of the size: -0.1 on width 200 pads 20 per side.
		if (bw < 0) bw *= -rect.width;
		if (bh < 0) bh *= -rect.height;
		return new Rect(rect.x + bw, rect.y + bh,
		                rect.width - bw - bw, rect.height - bh - bh);
	}

	public static Rect Center(this Rect rect, float w, float h)
	{
		if (w < 0) w *= -rect.width;
		if (h < 0) h *= -rect.height;
		return new Rect(rect.x + (rect.width - w) * 0.5f,
		                rect.y + (rect.height - h) * 0.5f,
		                w, h);
	}
}
