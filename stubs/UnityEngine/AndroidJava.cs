// Stand-in for UnityEngine (Unity 4 API): AndroidJavaClass / AndroidJavaObject, which throw, as off an Android device.
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new System.Exception("AndroidJavaObject " + className + ": Java is only there on an Android device");
        }

        /// <summary>
        /// Always throws, where Unity calls the named Java method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { throw new System.NotSupportedException(); }
        public T GetStatic<T>(string fieldName) { throw new System.NotSupportedException(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
