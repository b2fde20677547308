// CRC32 (IEEE) of the content files: ContentStorage checks what it loads against the server's value.
public static class Crc32
{
    private static uint[] m_table;

    public static string Compute(byte[] bytes)
    {
        if (m_table == null)
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            m_table = table;
        }

        var crc = 0xFFFFFFFFu;
        foreach (var b in bytes)
            crc = m_table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        return (crc ^ 0xFFFFFFFFu).ToString("x8");
    }
}
