// Stand-in for the engine's immediate-mode GUI and its WWW class. OnGUI's labels, buttons, fields and textures
// are kept in EngineHost.Drawing for the host to print; a host click presses the first button drawn under it.
// WWW makes a real HTTP request with .NET, finished before its constructor returns and done from the next frame;
// one that the server leaves unanswered for EngineHost.RequestWait stays unfinished, as an unanswered request does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>One thing OnGUI drew: its kind, its rect on the screen, its text (a texture's name) and style.</summary>
    public sealed record Drawn(string Kind, Rect Rect, string Text, string Style, float Alpha);

    public static class GUI
    {
        public static Color color = Color.white;
        internal static string focused;
        static string nextName;
        static readonly Stack<Rect> groups = new Stack<Rect>();

        public static void SetNextControlName(string name) => nextName = name;
        public static void FocusControl(string name) => focused = name;

        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            if (TakeName() is string n && n == focused)
                foreach (var ch in EngineHost.typed)
                    text = ch == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : text + ch;
            if (text.Length > maxLength) text = text.Substring(0, Math.Max(maxLength, 0));
            Draw("campo", position, text, style);
            return text;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            TakeName();
            var r = Draw("botão", position, text, style);
            if (EngineHost.click is (float x, float y) && r.Contains(x, y))
            {
                EngineHost.click = null;
                return true;
            }
            return false;
        }

        public static void Label(Rect position, string text) => Draw("rótulo", position, text, null);
        public static void Label(Rect position, string text, GUIStyle style) => Draw("rótulo", position, text, style);
        public static void Label(Rect position, Texture2D image) => Draw("imagem", position, image?.name, null);
        public static void DrawTexture(Rect position, Texture2D image) => Draw("imagem", position, image?.name, null);

        public static void BeginGroup(Rect position) => groups.Push(ToScreen(position));
        public static void EndGroup() => groups.Pop();

        static string TakeName() { var n = nextName; nextName = null; return n; }

        // Rects inside a group are offset by it and clipped to it.
        static Rect ToScreen(Rect r)
        {
            if (groups.Count == 0) return r;
            var g = groups.Peek();
            float x0 = Math.Max(g.x, g.x + r.x), y0 = Math.Max(g.y, g.y + r.y);
            float x1 = Math.Min(g.x + g.width, g.x + r.x + r.width), y1 = Math.Min(g.y + g.height, g.y + r.y + r.height);
            return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
        }

        static Rect Draw(string kind, Rect position, string text, GUIStyle style)
        {
            var r = ToScreen(position);
            EngineHost.Drawing.Add(new Drawn(kind, r, text ?? "", style?.name ?? "", color.a));
            return r;
        }

        internal static void Reset() { groups.Clear(); nextName = null; color = Color.white; }
    }

    /// <summary>The GUI event that OnGUI handles; the stand-in calls OnGUI once a frame, to repaint.</summary>
    public sealed class Event
    {
        public static readonly Event current = new Event();
        public EventType type = EventType.Repaint;
    }

    public enum EventType { Repaint }

    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        byte[] answer = new byte[0];
        public string error;
        readonly int frame = EngineHost.frame;
        public float progress = 1;
        /// <summary>The answer is in before the constructor returns; the scripts see it from the next frame, as they would.</summary>
        public bool isDone => progress > 0 && EngineHost.frame > frame;
        public byte[] bytes => isDone ? answer : throw new InvalidOperationException("WWW is not ready downloading yet");
        public string data => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    foreach (DictionaryEntry h in headers)
                    {
                        string key = h.Key.ToString(), value = Convert.ToString(h.Value, CultureInfo.InvariantCulture);
                        if (key == "Content-Type") request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(value);
                        else request.Headers.TryAddWithoutValidation(key, value);
                    }
                }
                using var wait = new CancellationTokenSource(EngineHost.RequestWait);
                using var response = http.Send(request, wait.Token);
                var body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                answer = body.ToArray();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                progress = 0;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }
}
