// Stand-in for the Unity engine's immediate-mode GUI. Nothing is drawn: GUILayout records the
// text it shows, and the engine's driver can click a Button or Toggle by its text.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold
    }

    public class GUIStyle
    {
        public FontStyle fontStyle;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            this.fontStyle = other.fontStyle;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static Color contentColor { get; set; }

        public static void DrawTexture(Rect position, Texture2D image)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUILayout.shownText.Add(text);
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The text of each label, button and toggle shown, in order; the driver clears it.
        /// </summary>
        public static readonly List<string> shownText = new List<string>();
        private static readonly HashSet<string> clicks = new HashSet<string>();

        /// <summary>
        /// Clicks the button or toggle with this text the next time it is shown.
        /// </summary>
        public static void Click(string text) => clicks.Add(text);

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void Label(string text, GUIStyle style = null) => shownText.Add(text);

        public static bool Button(string text)
        {
            shownText.Add(text);
            return clicks.Remove(text);
        }

        public static bool Toggle(bool value, string text)
        {
            shownText.Add(text);
            return clicks.Remove(text) ? !value : value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            return value;
        }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetAspectRect(float aspect)
        {
            return new Rect(0, 0, aspect, 1);
        }
    }
}
