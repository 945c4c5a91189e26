// Stand-in for the game engine's immediate-mode GUI: nothing is drawn; each frame records what the
// scripts draw as "Kind: text" lines (with the text colour where a style sets one other than black),
// answers clicks that the host asked for and hands typed text to text fields.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }

    public enum FontStyle { Normal }

    public class GUIContent
    {
        internal readonly string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public bool wordWrap;
        public Font font;
        public FontStyle fontStyle;
        public RectOffset border = new RectOffset(0, 0, 0, 0);
        public float fixedWidth;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            hover = new GUIStyleState { textColor = other.hover.textColor, background = other.hover.background };
            alignment = other.alignment;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            font = other.font;
            border = other.border;
        }

        /// <summary>An estimate: every character is 0.6 of the font size wide, a line 1.2 of it high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 13;
            return new Vector2(content.text.Length * size * 0.6f, size * 1.2f);
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle(), verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
    }

    public static class GUI
    {
        internal static List<string> drawn = new List<string>();
        internal static string click;

        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; } = new GUISkin();

        internal static void Record(string kind, string text, GUIStyle style)
        {
            if (string.IsNullOrEmpty(text)) return;
            var colour = style?.normal.textColor ?? Color.black;
            bool black = colour.r == 0 && colour.g == 0 && colour.b == 0;
            drawn.Add(kind + ": " + text + (black ? string.Empty : " " + colour));
        }

        public static void Label(Rect position, string text, GUIStyle style) => Record("Label", text, style);

        public static void Box(Rect position, string text) => Record("Box", text, null);

        public static void Box(Rect position, string text, GUIStyle style) => Record("Box", text, style);

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("Button", text, style);
            return text == click;
        }

        public static void SetNextControlName(string name) { }

        public static void FocusControl(string name) { }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;

        public static void EndScrollView() { }
    }

    public static class GUILayout
    {
        internal static string typed = string.Empty;

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style)
        {
            GUI.Record("Window", text, style);
            func(id);
            return screenRect;
        }

        public static void Label(string text, GUIStyle style) => GUI.Record("Label", text, style);

        public static string TextField(string text, int maxLength, GUIStyle style)
        {
            text += typed;
            if (text.Length > maxLength) text = text.Substring(0, maxLength);
            GUI.Record("TextField", text, null);
            return text;
        }
    }
}
