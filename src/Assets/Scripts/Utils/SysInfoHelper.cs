/*
 * Splits SystemInfo.operatingSystem into a name, taken before the first digit, and a numeric
 * version.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

// The OS name and version numbers, from SystemInfo.operatingSystem (e.g. "iPhone OS 6.1.3").
public static class SysInfoHelper
{
    public static string OSName
    {
        get
        {
            var os = SystemInfo.operatingSystem;
            var digit = os.IndexOfAny("0123456789".ToCharArray());
            // "iPhone OS 6.1.3" gives "iPhone OS"; a string without digits is returned whole.
            return (digit < 0 ? os : os.Substring(0, digit)).Trim();
        }
    }

    public static int[] OSVersion
    {
        get
        {
            var version = Regex.Match(SystemInfo.operatingSystem, @"\d+(\.\d+)*").Value;
            // "iPhone OS 6.1.3" gives [6, 1, 3]; no digits give an empty array.
            return version.Length == 0 ? new int[0] : Array.ConvertAll(version.Split('.'), int.Parse);
        }
    }
}
