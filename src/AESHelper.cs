/*
 * Encrypts bytes or text and decrypts text with a Rijndael cipher in CBC mode with zero padding,
 * giving results as raw bytes or Base64. The cipher is built lazily from the stored key and IV on
 * first use. Later calls reuse it until Dispose releases it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Tornevio.Cryptography {
	public class AESHelper : IDisposable
	{
		private byte[] m_key;
		private byte[] m_iv;

		private SymmetricAlgorithm m_aes;

		public AESHelper( string key, string iv )
			: this( HexStr2Bytes( key ), HexStr2Bytes( iv ) )
		{

		}

		public AESHelper( byte[] key, byte[] iv )
		{
			m_key = key;
			m_iv = iv;
		}

		/// <summary>
		/// Reads the string two characters at a time, so "0aFF" gives {0x0A, 0xFF}; an odd final
		/// character is dropped because the length is halved.
		/// </summary>
		public static byte[] HexStr2Bytes( string str )
		{
			var data = new byte[str.Length / 2];
			for( int i = 0; i < data.Length; ++i )
			{
				var hex = str.Substring( i * 2, 2 );
				var b = byte.Parse( hex, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowHexSpecifier );
				data[i] = b;
			}

			return data;
		}

		private SymmetricAlgorithm GetAlgorithm()
		{
			if( m_aes == null )
			{
				var rd = Rijndael.Create();
				// Sizes follow the array lengths: a 16-byte IV selects 128-bit blocks and a
				// 32-byte key selects a 256-bit key.
				rd.BlockSize = m_iv.Length * 8;
				rd.KeySize = m_key.Length * 8;
				rd.Key = m_key;
				rd.IV = m_iv;

				rd.Mode = CipherMode.CBC;
				// The last block is filled with zero bytes, so 20 input bytes with 16-byte blocks
				// encrypt to 32 bytes.
				rd.Padding = PaddingMode.Zeros;
				m_aes = rd;
			}

			return m_aes;
		}

		public void Dispose()
		{
			if( m_aes != null )
			{
				if( m_aes is IDisposable )
					( ( IDisposable )m_aes ).Dispose();

				// Clearing the field lets a later encrypt or decrypt call rebuild the cipher
				// through GetAlgorithm.
				m_aes = null;
			}
		}

		public byte[] EncryptToBytes( byte[] data )
		{
			var algo = GetAlgorithm();
			var enc = algo.CreateEncryptor( algo.Key, algo.IV );

			var encrypted = ( byte[] )null;

			using( var ms = new MemoryStream() )
			{
				using( var encStream = new CryptoStream( ms, enc, CryptoStreamMode.Write ) )
				{
					encStream.Write( data, 0, data.Length );
					// Flushing before ToArray puts the padded last block into the result.
					encStream.FlushFinalBlock();
					encrypted = ms.ToArray();
				}
			}

			return encrypted;
		}
		public string EncryptToBase64String( byte[] data )
		{
			var encrypted = EncryptToBytes( data );
			return Convert.ToBase64String( encrypted );
		}
		public byte[] EncryptStringToBytes( string text )
		{
			var algo = GetAlgorithm();
			var enc = algo.CreateEncryptor( algo.Key, algo.IV );

			var encrypted = ( byte[] )null;

			using( var ms = new MemoryStream() )
			{
				using( var encStream = new CryptoStream( ms, enc, CryptoStreamMode.Write ) )
				{
					using( var sw = new StreamWriter( encStream ) )
						sw.Write( text );

					// Disposing the writer closed the CryptoStream, which flushed the final block,
					// so the array read here is complete.
					encrypted = ms.ToArray();
				}
			}

			return encrypted;
		}
		public string EncryptStringToBase64String( string text )
		{
			var encrypted = EncryptStringToBytes( text );
			return Convert.ToBase64String( encrypted );
		}

		public string DecryptStringFromBytes( byte[] encryptedText )
		{
			var algo = GetAlgorithm();
			var dec = algo.CreateDecryptor( algo.Key, algo.IV );

			var decryptedText = string.Empty;

			using( var ms = new MemoryStream( encryptedText ) )
			{
				using( var decStream = new CryptoStream( ms, dec, CryptoStreamMode.Read ) )
				{
					using( var sr = new StreamReader( decStream ) )
						decryptedText = sr.ReadToEnd();
				}
			}

			return decryptedText;
		}
		public string DecryptStringFromBase64String( string base64String )
		{
			var encryptedText = Convert.FromBase64String( base64String );
			return DecryptStringFromBytes( encryptedText );
		}
	}

}
