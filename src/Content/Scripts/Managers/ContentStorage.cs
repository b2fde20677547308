/*
 * Serves content files by path from an in-memory cache. It downloads a file from the server when
 * the file is missing or its stored bytes don't match the given CRC32, and calls onLoaded only
 * with bytes that passed the check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUADARIO.ClientServer;

// Files of the server's content (<ServerUrl>/content/<path>), checked by their CRC32 and kept once loaded.
[PersistentSingleton]
public class ContentStorage : Singleton<ContentStorage>
{
    private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

    public Coroutine GetContent(string path, string crc32, Action<byte[]> onLoaded)
    {
        return StartCoroutine(GetContent_Routine(path, crc32, onLoaded));
    }

    private IEnumerator GetContent_Routine(string path, string crc32, Action<byte[]> onLoaded)
    {
        byte[] bytes;
        // Cached bytes are rechecked on each request, so a new CRC32 from the server forces a
        // fresh download.
        if (!m_files.TryGetValue(path, out bytes) || !IsValid(bytes, crc32))
        {
            var www = new WWW(Logs.Fmt("{0}/content/{1}", Singleton<ServerInteraction>.Instance.ServerUrl, path));
            yield return www;

            if (!string.IsNullOrEmpty(www.error) || !IsValid(www.bytes, crc32))
            {
                Debug.LogWarning(Logs.Fmt("Content {0} isn't loaded: {1}", path, www.error ?? "CRC32 mismatch"));
                // On failure nothing is cached and onLoaded is not called.
                yield break;
            }
            bytes = www.bytes;
            m_files[path] = bytes;
        }
        onLoaded(bytes);
    }

    private static bool IsValid(byte[] bytes, string crc32)
    {
        // An empty CRC32 skips the check; Compute gives lowercase hex, so the comparison ignores
        // case.
        return string.IsNullOrEmpty(crc32) || string.Equals(Crc32.Compute(bytes), crc32, StringComparison.OrdinalIgnoreCase);
    }
}
