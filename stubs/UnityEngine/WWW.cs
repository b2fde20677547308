// Stand-in for UnityEngine (Unity 4 API): WWW and WWWForm, real HTTP through .NET's HttpClient. A coroutine waits on
// `yield return www` until isDone.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : System.IDisposable, IEngineWait
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly Task m_task;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url) : this(url, (HttpContent)null) { }

        public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.fields)) { }

        public WWW(string url, byte[] postData) : this(url, new ByteArrayContent(postData)) { }

        WWW(string url, HttpContent post)
        {
            this.url = url;
            m_task = Fetch(url, post);
        }

        async Task Fetch(string url, HttpContent post)
        {
            try
            {
                using (var response = post == null ? await s_client.GetAsync(url) : await s_client.PostAsync(url, post))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (System.Exception e)
            {
                m_error = e.Message;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_task.IsCompleted; } }
        bool IEngineWait.keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }

        /// <summary>
        /// The body is empty in this stub, so a request still in flight keeps running after
        /// Dispose, unlike Unity, where disposing a WWW aborts a download that has not finished.
        /// </summary>
        public void Dispose() { }
    }
}
