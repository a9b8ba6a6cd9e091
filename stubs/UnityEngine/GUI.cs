// Stand-in for Unity's immediate-mode GUI (each call recorded for the host's screen; a click
// goes to the first widget drawn under it), GUISkin/GUIStyle/GUIContent data, GUIText and
// GUITexture, and the art types Texture2D, Font and Material (blank data).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Font : Object
	{
		public Material material;
	}

	public class RectOffset
	{
		public int bottom;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public RectOffset overflow = new RectOffset();
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle textField = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
	}

	public class GUIContent
	{
		public string text;
		public Texture image;

		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	// One GUI call of a frame, as the host's screen shows it.
	public class GUICall
	{
		public string kind;
		public Rect rect;
		public string text;
	}

	public static class GUI
	{
		private static GUISkin defaultSkin = new GUISkin();
		private static GUISkin current;
		private static List<GUICall> drawing = new List<GUICall>();
		private static Vector2? click;
		private static Vector2? clickNext;
		private static KeyValuePair<Vector2, string>? typed;
		private static KeyValuePair<Vector2, string>? typedNext;

		// The calls of the last frame's OnGUI.
		public static List<GUICall> lastFrame = new List<GUICall>();

		public static GUISkin skin
		{
			get { return current ?? defaultSkin; }
			set { current = value; }
		}

		// Host input for the next frame: a click or text typed at a GUI point (origin top left).
		public static void Click(float x, float y) { clickNext = new Vector2(x, y); }

		public static void Type(float x, float y, string text) { typedNext = new KeyValuePair<Vector2, string>(new Vector2(x, y), text); }

		internal static void Reset()
		{
			defaultSkin = new GUISkin();
			current = null;
			lastFrame = drawing = new List<GUICall>();
			click = clickNext = null;
			typed = typedNext = null;
		}

		// True when the frame has a click or typed text: its event pass is followed by a layout and a repaint pass.
		internal static bool BeginFrame()
		{
			lastFrame = drawing = new List<GUICall>();
			click = clickNext;
			clickNext = null;
			typed = typedNext;
			typedNext = null;
			return click != null || typed != null;
		}

		private static void Record(string kind, Rect rect, string text)
		{
			drawing.Add(new GUICall { kind = kind, rect = rect, text = text });
		}

		private static bool Takes(Rect rect, ref Vector2? point)
		{
			if (point == null || !rect.Contains(point.Value)) return false;
			point = null;
			return true;
		}

		public static void Box(Rect position, string text) { Record("Box", position, text); }

		public static void Box(Rect position, Texture image) { Record("Box", position, image == null ? "" : "[" + image.name + "]"); }

		public static void Box(Rect position, GUIContent content) { Record("Box", position, content.text); }

		public static void Label(Rect position, string text) { Record("Label", position, text); }

		public static bool Button(Rect position, string text)
		{
			Record("Button", position, text);
			return Takes(position, ref click);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2? at = click;
			if (Takes(position, ref click)) value = leftValue + (at.Value.x - position.x) / position.width * (rightValue - leftValue);
			Record("Slider", position, value.ToString("0.##"));
			return value;
		}

		public static string TextField(Rect position, string text)
		{
			if (typed != null && position.Contains(typed.Value.Key))
			{
				text = typed.Value.Value;
				typed = null;
			}
			else Takes(position, ref click);
			Record("TextField", position, text);
			return text;
		}
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text;
		public Vector2 pixelOffset;
		public int fontSize;
		public TextAnchor anchor;
		public Font font;
	}

	public class GUITexture : GUIElement
	{
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;

		public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
	}
}
