// Part of the engine stand-in (a stand-in, not the engine): the immediate-mode GUI. Nothing is drawn;
// buttons and text fields answer what StandIn.HostInput.Gui asked for.
namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle textField = new GUIStyle(), button = new GUIStyle();
	}

	public static class GUI
	{
		static GUISkin s_Skin;
		public static GUISkin skin { get => s_Skin ??= new GUISkin(); set => s_Skin = value; }
		internal static void Reset() { s_Skin = null; }

		public static bool Button(Rect position, string text) { return StandIn.HostInput.GuiButton(text); }
		public static string TextField(Rect position, string text, int maxLength) { return StandIn.HostInput.GuiTextField(text, maxLength); }
	}
}
