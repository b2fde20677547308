// Stand-in for UnityEngine (Unity 4 API): device services off a phone. TouchScreenKeyboard is filled from the
// player's typed-text input; SystemInfo describes a desktop; AndroidJavaClass/AndroidJavaObject throw, as off Android.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard s_open;
        public string text;
        public bool done;
        public bool active;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            return s_open = new TouchScreenKeyboard { text = text ?? "", active = true };
        }

        public static bool visible { get { return s_open != null && s_open.active; } }

        /// <summary>The player's typed-text input: adds to the open keyboard's text ('\n' closes it, '\b' deletes).</summary>
        public static void Type(string typed)
        {
            if (!visible)
                return;
            foreach (var ch in typed)
            {
                if (ch == '\n')
                {
                    s_open.done = true;
                    s_open.active = false;
                    return;
                }
                s_open.text = ch == '\b' ? s_open.text.Substring(0, System.Math.Max(0, s_open.text.Length - 1)) : s_open.text + ch;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
    }

    public class AndroidJavaObject : System.IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new System.Exception("AndroidJavaObject " + className + ": Java is only there on an Android device");
        }

        public T Call<T>(string methodName, params object[] args) { throw new System.NotSupportedException(); }
        public void Call(string methodName, params object[] args) { throw new System.NotSupportedException(); }
        public T GetStatic<T>(string fieldName) { throw new System.NotSupportedException(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
