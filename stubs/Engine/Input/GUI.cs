// Part of the engine stand-in (a stand-in, not the engine): the immediate-mode GUI. Nothing is drawn;
// buttons and text fields answer what StandIn.HostInput.Gui asked for.
namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public Font font;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; font = other.font; }
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle(), window = new GUIStyle();
	}

	public static class GUI
	{
		static GUISkin s_Skin;
		public static GUISkin skin { get => s_Skin ??= new GUISkin(); set => s_Skin = value; }
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		internal static void Reset() { s_Skin = null; color = backgroundColor = contentColor = Color.white; enabled = true; depth = 0; }

		public static bool Button(Rect position, string text) { return StandIn.HostInput.GuiButton(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return StandIn.HostInput.GuiButton(text); }
		public static string TextField(Rect position, string text) { return StandIn.HostInput.GuiTextField(text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return StandIn.HostInput.GuiTextField(text, maxLength); }
		public static string TextField(Rect position, string text, GUIStyle style) { return StandIn.HostInput.GuiTextField(text, -1); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return StandIn.HostInput.GuiTextField(text, maxLength); }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
	}
}
