/*
 * Scrambles a byte array in place by XORing it with a repeating 16-byte key. The key is either one
 * the caller supplies or the shared default used when the key argument is null. Because XOR undoes
 * itself, decryption runs the same routine.
 */
using System;

namespace Tornevio.Cryptography {

	public static class ArrayEncryption 
	{
		public class CryptoKey
		{
			public byte[] Bytes { get; private set; }

			public CryptoKey( byte[] bytes )
			{
				// Keys must hold exactly 16 bytes because the encryption loop indexes key bytes 0
				// to 15 directly.
				if( bytes.Length != 16 ) throw new ArgumentException( "Crypto key's bytes array length must be exactly 16" );

				Bytes = bytes;
			}
		}
		
		private static readonly byte[] m_noise = new byte[] { 000, 000, 000, 000, 000, 000, 000, 000, 000, 000, 000, 000, 000, 000, 000, 000 };
		private static readonly CryptoKey m_defaultKey = new CryptoKey( m_noise );

		public static CryptoKey DefaultKey { get { return m_defaultKey; } }

		public static void EncryptInplace( this byte[] bytes, CryptoKey key = null )
		{
			var keyBytes = key == null? DefaultKey.Bytes : key.Bytes;
			
			// A 20-byte array gives one full block and a tail of 4 bytes.
			int blockCount = bytes.Length / 16;
			int tailCount = bytes.Length % 16;

			int i = 0;
			while( blockCount-- > 0 )
			{
				bytes[i +  0] = ( byte )( bytes[i +  0] ^ keyBytes[0] );
				bytes[i +  1] = ( byte )( bytes[i +  1] ^ keyBytes[1] );
				bytes[i +  2] = ( byte )( bytes[i +  2] ^ keyBytes[2] );
				bytes[i +  3] = ( byte )( bytes[i +  3] ^ keyBytes[3] );

				bytes[i +  4] = ( byte )( bytes[i +  4] ^ keyBytes[4] );
				bytes[i +  5] = ( byte )( bytes[i +  5] ^ keyBytes[5] );
				bytes[i +  6] = ( byte )( bytes[i +  6] ^ keyBytes[6] );
				bytes[i +  7] = ( byte )( bytes[i +  7] ^ keyBytes[7] );

				bytes[i +  8] = ( byte )( bytes[i +  8] ^ keyBytes[8] );
				bytes[i +  9] = ( byte )( bytes[i +  9] ^ keyBytes[9] );
				bytes[i + 10] = ( byte )( bytes[i + 10] ^ keyBytes[10] );
				bytes[i + 11] = ( byte )( bytes[i + 11] ^ keyBytes[11] );

				bytes[i + 12] = ( byte )( bytes[i + 12] ^ keyBytes[12] );
				bytes[i + 13] = ( byte )( bytes[i + 13] ^ keyBytes[13] );
				bytes[i + 14] = ( byte )( bytes[i + 14] ^ keyBytes[14] );
				bytes[i + 15] = ( byte )( bytes[i + 15] ^ keyBytes[15] );

				i += 16;
			}

			// Tail bytes reuse the first key bytes, so bytes 16 to 19 of a 20-byte array are XORed
			// with key bytes 0 to 3.
			for( int t = 0; t < tailCount; ++t )
			{
				bytes[i + t] = ( byte )( bytes[i + t] ^ keyBytes[t] );
			}

		}
		
		public static void DecryptInplace( this byte[] bytes, CryptoKey key = null )
		{
			// Applying the same XOR a second time restores the original bytes.
			EncryptInplace( bytes, key );
		}
		
	}

}
