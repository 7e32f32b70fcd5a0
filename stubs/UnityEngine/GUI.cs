// Stand-in for the Unity engine: IMGUI. Nothing is drawn; a control returns what the host did in
// this OnGUI pass (a button is true when the host clicked the button with its text, tooltip or
// texture name), and the texts and textures drawn are kept for the host to read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public FontStyle fontStyle;
        public Font font;
        public TextAnchor alignment;
        public bool wordWrap, richText;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; font = other.font; alignment = other.alignment; wordWrap = other.wordWrap;
            // Only these fields and the normal state's text colour and background are copied;
            // richText and the hover, active and focused states start fresh, unlike Unity, which
            // copies the whole style.
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        /// <summary>
        /// Makes a new empty style with that name, while Unity looks the name up in the current
        /// GUI.skin.
        /// </summary>
        public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }


    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(),
            toggle = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle(), window = new GUIStyle();
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class GUI
    {
        internal static readonly List<string> clicks = new List<string>();
        internal static List<string> drawn = new List<string>();
        static List<string> drawing = new List<string>();
        static List<string> passClicks = new List<string>();
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static int depth;
        public static bool enabled = true, changed;
        public static GUISkin skin = new GUISkin();
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static string tooltip = "";

        internal static void Reset() { clicks.Clear(); drawn = new List<string>(); drawing = new List<string>(); color = Color.white; skin = new GUISkin(); depth = 0; enabled = true; }
        internal static void BeginPass() { passClicks = clicks.ToList(); clicks.Clear(); drawing = new List<string>(); changed = false; }
        internal static void EndPass() { drawn = drawing; passClicks.Clear(); }
        static string Name(GUIContent c) { return c.text != "" ? c.text : (c.image != null ? c.image.name : ""); }
        /// <summary>True once for the control the host clicked in this pass.</summary>
        static bool Clicked(GUIContent c)
        {
            string hit = passClicks.FirstOrDefault(t => t != "" && (t == c.text || t == c.tooltip || (c.image != null && t == c.image.name)));
            if (hit == null || !enabled) return false;
            passClicks.Remove(hit);
            changed = true;
            return true;
        }
        internal static bool Control(GUIContent c) { drawing.Add(Name(c)); return Clicked(c); }
        internal static void Draw(string what) { drawing.Add(what); }

        public static bool Button(Rect r, string text) { return Control(new GUIContent(text)); }
        public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, text); }
        public static bool Button(Rect r, Texture image) { return Control(new GUIContent(image)); }
        public static bool Button(Rect r, Texture image, GUIStyle style) { return Button(r, image); }
        public static bool Button(Rect r, GUIContent content) { return Control(content); }
        public static bool Button(Rect r, GUIContent content, GUIStyle style) { return Control(content); }
        public static void Label(Rect r, string text) { Draw(text); }
        public static void Label(Rect r, string text, GUIStyle style) { Draw(text); }
        public static void Label(Rect r, GUIContent content) { Draw(Name(content)); }
        public static void Label(Rect r, GUIContent content, GUIStyle style) { Draw(Name(content)); }
        public static void Label(Rect r, Texture image) { Draw(image != null ? image.name : ""); }
        public static void Box(Rect r, string text) { Draw(text); }
        public static void Box(Rect r, string text, GUIStyle style) { Draw(text); }
        public static void Box(Rect r, GUIContent content) { Draw(Name(content)); }
        public static void Box(Rect r, Texture image) { Draw(image != null ? image.name : ""); }
        public static void DrawTexture(Rect r, Texture image) { Draw(image != null ? image.name : ""); }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { DrawTexture(r, image); }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend) { DrawTexture(r, image); }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend, float aspect) { DrawTexture(r, image); }
        /// <summary>
        /// Returns the text as given, since no typing reaches it here, whereas Unity returns the
        /// edited text.
        /// </summary>
        public static string TextField(Rect r, string text) { Draw(text); return text; }
        public static string TextField(Rect r, string text, GUIStyle style) { return TextField(r, text); }
        public static int Toolbar(Rect r, int selected, string[] texts)
        {
            for (int i = 0; i < texts.Length; i++) if (Control(new GUIContent(texts[i]))) selected = i;
            return selected;
        }
        public static int Toolbar(Rect r, int selected, string[] texts, GUIStyle style) { return Toolbar(r, selected, texts); }
        /// <summary>
        /// Returns value unchanged, as the thumb cannot be dragged here; Unity returns the value
        /// the user dragged it to.
        /// </summary>
        public static float HorizontalSlider(Rect r, float value, float left, float right) { return value; }
        public static float HorizontalSlider(Rect r, float value, float left, float right, GUIStyle slider, GUIStyle thumb) { return value; }
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
        public static void BeginArea(Rect r) { }
        public static void BeginArea(Rect r, GUIStyle style) { }
        public static void BeginArea(Rect r, string text) { GUI.Draw(text); }
        public static void BeginArea(Rect r, string text, GUIStyle style) { GUI.Draw(text); }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] o) { GUI.Draw(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { GUI.Draw(text); }
        public static void Label(Texture image, params GUILayoutOption[] o) { GUI.Draw(image != null ? image.name : ""); }
        public static void Box(string text, params GUILayoutOption[] o) { GUI.Draw(text); }
        public static bool Button(string text, params GUILayoutOption[] o) { return GUI.Control(new GUIContent(text)); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.Control(new GUIContent(text)); }
        public static bool Button(Texture image, params GUILayoutOption[] o) { return GUI.Control(new GUIContent(image)); }
        public static bool Button(GUIContent content, params GUILayoutOption[] o) { return GUI.Control(content); }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] o) { return GUI.Toolbar(new Rect(), selected, texts); }
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] o) { return value; }
        public static string TextField(string text, params GUILayoutOption[] o) { GUI.Draw(text); return text; }
    }


    public class TextAsset : Object
    {
        public string text { get; private set; }
        /// <summary>A text asset as the host loads it from a file.</summary>
        public TextAsset(string text) { this.text = text; }
        public TextAsset() { text = ""; }
    }
}
