using System;
using System.Net.Http;
using Tornevio.Web.EditTime;
using UnityEngine;

namespace Player
{
    // The editor's web login for the edit-time purchase (Tornevio.Web.EditTime.IWebAuthentication): opens the store's
    // page and returns the address the page redirects it to when that is the callback (with "#purchase=success" or
    // "#error=..."); any other answer returns nothing.
    public class EditorWebAuthentication : IWebAuthentication
    {
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(10) };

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
                    var status = (int)response.StatusCode;
                    string address = status / 100 == 3 && response.Headers.Location != null ? response.Headers.Location.OriginalString : null;
                    Debug.Log("Store page " + requestUrl + " answered " + status + (address != null ? " redirecting to " + address : ""));
                    return address != null && address.StartsWith(callbackUrl) ? address : null;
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
