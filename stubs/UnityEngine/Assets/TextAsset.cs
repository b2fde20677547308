// Stand-in for UnityEngine (Unity 4 API): TextAsset, a text file's contents.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text = "";

        public TextAsset() { }

        public TextAsset(string text) { this.text = text ?? ""; }

        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }

        public override string ToString() { return text; }
    }
}
