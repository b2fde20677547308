/*
 * Static holder for one IWebAuthentication. SetInterface must be called before Authenticate, which
 * forwards both URLs to the interface and returns its page string.
 */
using UnityEngine;

namespace Tornevio.Web.EditTime
{
    public static class WebAuthentication
    {
        static IWebAuthentication m_interface = null;

        public static void SetInterface(IWebAuthentication itf)
        {
            m_interface = itf;
        }

        public static string Authenticate(string requestUrl, string callbackUrl)
        {
            string authPage = m_interface.Authenticate(requestUrl, callbackUrl);
            return authPage;
        }
    }
}
