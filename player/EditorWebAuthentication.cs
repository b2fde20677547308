using System;
using System.Net.Http;
using Tornevio.Web.EditTime;
using UnityEngine;

namespace Player
{
    // The editor's web login for the edit-time purchase (Tornevio.Web.EditTime.IWebAuthentication): opens the store's
    // page, follows it to the address it ends on (the callback with "#purchase=success" or "#error=...") and returns that.
    public class EditorWebAuthentication : IWebAuthentication
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static void Register()
        {
            WebAuthentication.SetInterface(new EditorWebAuthentication());
        }

        public string Authenticate(string requestUrl, string callbackUrl)
        {
            try
            {
                using (HttpResponseMessage response = s_client.GetAsync(requestUrl).GetAwaiter().GetResult())
                {
                    string address = response.RequestMessage.RequestUri.AbsoluteUri;
                    Debug.Log("Store page " + requestUrl + " ended on " + address);
                    return address.StartsWith(callbackUrl) ? address : null;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                Debug.LogWarning("Store page " + requestUrl + " failed: " + e.Message);
                return null;
            }
        }
    }
}
