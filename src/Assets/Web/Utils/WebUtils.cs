/*
 * Splits a query-style string on '&' into a key/value dictionary, logging and skipping malformed
 * or repeated entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tornevio.Web
{
    public static class WebUtils
    {
        public static Dictionary<string, string> ParseGetParameters(string parametersString)
        {
            var res = new Dictionary<string, string>();

            var paramsArr = parametersString.Split('&');

            foreach(var p in paramsArr)
            {
                // An entry must split into exactly two parts. "a=1" is kept, while "a", "a=1=2"
                // and an empty entry are skipped with a warning; keys and values are stored
                // exactly as written.
                var key_val = p.Split('=');
                
                if(key_val.Length != 2)
                {
                    Debug.LogWarning(Logs.Fmt("Incorrect GET parameter entry '{0}'", p));
                    continue;
                }

                var key = key_val[0];

                // The first occurrence of a key wins, and later duplicates are only logged.
                if(!res.ContainsKey(key))
                    res.Add(key, key_val[1]);
                else
                    Debug.LogWarning(Logs.Fmt("Dublicated parameter entry '{0}' - exists with value '{1}'", key, res[key]));
            }

            return res;
        }
    }
}
