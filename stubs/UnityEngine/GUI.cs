// Stand-in for the Unity engine: the immediate-mode GUI. Each control drawn is recorded as a line of
// text with its on-screen rect; a click or typed text from the hosting program reaches the control
// under it on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public class GUIStyle
	{
		public string name = "";
	}

	public static class GUI
	{
		public static Color color = Color.white, contentColor = Color.white, backgroundColor = Color.white;
		public static bool enabled = true, changed;

		static List<string> drawing = new List<string>();
		static List<Vector2> offsets = new List<Vector2>();
		static Vector2? click, pendingClick;
		static string typed, pendingTyped;
		static Rect? focus;

		/// <summary>The controls drawn in the last frame, one a line.</summary>
		public static List<string> lastFrame = new List<string>();

		public static void Click(float x, float y) { pendingClick = new Vector2(x, y); }
		public static void Type(string text) { pendingTyped = text; }

		internal static void Reset() { lastFrame.Clear(); focus = null; pendingClick = null; pendingTyped = null; }

		internal static void BeginFrame()
		{
			drawing = new List<string>();
			offsets.Clear();
			click = pendingClick;
			pendingClick = null;
			typed = pendingTyped;
			pendingTyped = null;
			color = contentColor = backgroundColor = Color.white;
			enabled = true;
		}

		internal static void EndFrame() { lastFrame = drawing; }

		static Rect ToScreen(Rect r)
		{
			foreach (Vector2 o in offsets) { r.x += o.x; r.y += o.y; }
			return r;
		}

		// Records the control, and says whether the frame's click landed on it (the click is used up).
		static bool Draw(string control, string text, string value, Rect r, bool interactive)
		{
			Rect s = ToScreen(r);
			Color tint = color * contentColor;
			drawing.Add(control + " \"" + text + "\"" + (value == null ? "" : " = " + value) + " " + s + (tint != Color.white ? " " + tint : "") + (enabled ? "" : " disabled"));
			if (interactive && enabled && click.HasValue && s.Contains(click.Value)) {
				click = null;
				changed = true;
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text) { Draw("Label", text, null, position, false); }
		public static void Box(Rect position, string text) { Draw("Box", text, null, position, false); }
		/// <summary>
		/// The style is ignored, so a styled box draws like a plain one; in Unity the style sets
		/// how the box looks.
		/// </summary>
		public static void Box(Rect position, string text, GUIStyle style) { Draw("Box", text, null, position, false); }
		public static bool Button(Rect position, string text) { return Draw("Button", text, null, position, true); }

		public static bool Toggle(Rect position, bool value, string text) { return Draw("Toggle", text, value ? "on" : "off", position, true) ? !value : value; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, text); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2? at = click;
			if (Draw("Slider", "", value.ToString("0.##"), position, true))
				value = Mathf.Clamp(leftValue + (at.Value.x - ToScreen(position).x) / position.width * (rightValue - leftValue), Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
			return value;
		}
		/// <summary>
		/// Both styles are ignored here.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) { return HorizontalSlider(position, value, leftValue, rightValue); }

		public static string TextField(Rect position, string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			Rect s = ToScreen(position);
			if (Draw("TextField", text, null, position, true)) focus = s;
			if (typed != null && focus.HasValue && focus.Value.Equals(s)) {
				text = typed;
				typed = null;
				changed = true;
			}
			return text;
		}

		public static void BeginGroup(Rect position) { offsets.Add(new Vector2(position.x, position.y)); }
		public static void EndGroup() { offsets.RemoveAt(offsets.Count - 1); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			offsets.Add(new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y));
			// Returns the position unchanged and clips nothing, unlike Unity, whose scroll view
			// has scrollbars that move it and clips its content to the rect.
			return scrollPosition;
		}
		public static void EndScrollView() { offsets.RemoveAt(offsets.Count - 1); }
	}
}
