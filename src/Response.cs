/*
 * Holds either the body bytes of a request or an error message. A non-empty message marks it as an
 * error, and reading Bytes then throws InvalidOperationException.
 */
using System;

namespace Tornevio.Network {
	public class Response 
	{
		private byte[] m_bytes;
		private string m_error;

		public Response( byte[] bytes )
		{
			m_bytes = bytes;
			m_error = string.Empty;
		}

		public Response( string error )
		{
			m_bytes = null;
			m_error = error;
		}

		public bool IsError { get { return !string.IsNullOrEmpty( m_error ); } }
		public byte[] Bytes { 
			get { 
				if( IsError ) throw new InvalidOperationException( Logs.Fmt( "Response is invalid: {0}", m_error ) );
				return m_bytes; 
			} 
		}
		public string Error { get { return m_error; } }
		
	}

}
