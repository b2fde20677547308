/*
 * Builds and sends one web request from a base URL and collected parameters: GET parameters go
 * into the query string and POST parameters into a form body. Optional credentials and
 * OnPrepareWebRequest subscribers are applied to each created request. The body is read fully into
 * bytes and wrapped in a Response, and exceptions while fetching become an error Response. The
 * asynchronous overload hands the async operation's Run to BeginGetResponse as its callback, and
 * MakeResponseAsync then yields the finished Response.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Net;
using System.Net.Security;

using UnityEngine;

using Tornevio.Threading;

namespace Tornevio.Network {

	public class RequestBase 
	{
		/// <summary>
		/// Static, so the certificate check is registered once per process and shared by every
		/// instance.
		/// </summary>
		private static RemoteCertificateValidationCallback m_callback;
		
		private class AsyncStateParam {
			public WebRequest Request;
			public RequestAsyncState State;

			public AsyncStateParam( WebRequest request, RequestAsyncState state )
			{
				this.Request = request;
				this.State = state;
			}
		}

	    private class RequestParameter 
		{
			public string Key;
			public string Value;
			public RequestParameterMethod Method;
			
			public RequestParameter( string key, string value, RequestParameterMethod method )
			{
				Key = key;
				Value = value;
				Method = method;
			}
		}

		/// <summary>
		/// When set, builds the Response from the body bytes and the raw web response instead of
		/// the default byte-only Response.
		/// </summary>
		public Func<byte[], WebResponse, Response> CreateResponseFunc;
		private Action<WebRequest> m_prepareWebRequest;

		private List<RequestParameter> m_parameters = new List<RequestParameter>();
	    private string m_baseUrl;
		
		private NetworkCredential m_credentials;

		public RequestBase( string url )
			: this( url, string.Empty, string.Empty )
		{

		}

		public RequestBase( string url, string user, string password )
		{
			m_baseUrl = url;
			// Credentials are attached only when the user or the password is non-empty.
			m_credentials = !string.IsNullOrEmpty( user ) || !string.IsNullOrEmpty( password ) ? new NetworkCredential( user, password ) : null;
		}

		public event Action<WebRequest> OnPrepareWebRequest {
			add { m_prepareWebRequest += value; }
			remove { m_prepareWebRequest -= value; }
		}

		private static void CheckCertificateCallback()
		{
			if( m_callback == null )
			{
				// Accepts a server certificate only when there are no SSL policy errors. It is
				// added to the global ServicePointManager, so it applies to every request in the
				// process, and it is installed when the first https URL is requested.
				m_callback = ( sender, certificate, chain, sslPolicyErrors ) => sslPolicyErrors == SslPolicyErrors.None;
				ServicePointManager.ServerCertificateValidationCallback += m_callback;
			}
		}

		public void AddParameter( string key, string value, RequestParameterMethod method = RequestParameterMethod.Get )
		{
			m_parameters.Add( new RequestParameter( key, value, method ) );
		} 

		private List<string> PrepareParameters( RequestParameterMethod method )
		{
			var filtered = FUtils.Filter( m_parameters, p => p.Method == method );
			// Only values are URL-escaped; keys are inserted as given.
			return FUtils.Map( filtered, p => Logs.Fmt( "{0}={1}", p.Key, WWW.EscapeURL( p.Value ) ) );
		}

		public string BaseUrl { get { return m_baseUrl; } }

		public string RequestUrl { 
			get { 
				var pars = PrepareParameters( RequestParameterMethod.Get );
				// With GET parameters a=1 and b=2 this yields base?a=1&b=2; with none, the base
				// URL is returned unchanged.
				return pars.Count <= 0? BaseUrl : Logs.Fmt( "{0}?{1}", BaseUrl, string.Join( "&", pars.ToArray() ) );
			} 
		}

		private Response CreateResponse( WebResponse webResponse, RequestAsyncState state )
		{
			var response = ( Response )null;
			
			// ContentLength can be -1 when the server sends no length.
			state.TotalBytes = webResponse.ContentLength;

			using( var responseStream = webResponse.GetResponseStream() )
			{
				using( var memoryStream = new MemoryStream() )
				{
					state.IsProcessed = true;

					var buffer = new byte[1024];
					var readCount = 0;
					while( ( readCount = responseStream.Read( buffer, 0, buffer.Length ) ) > 0 ) {
						memoryStream.Write( buffer, 0, readCount );
						state.ReadBytes += readCount;
					}
					var resultBuffer = new byte[memoryStream.Length];
					// GetBuffer can be longer than the data written, so only Length bytes are
					// copied.
					Array.Copy( memoryStream.GetBuffer(), resultBuffer, memoryStream.Length );

					if( CreateResponseFunc == null ) {
						response = new Response( resultBuffer );
					}
					else {
						response = CreateResponseFunc( resultBuffer, webResponse );
					}
				}
			}

			return response;
		}

		private System.Collections.IEnumerator MakeResponseAsync( IAsyncResult asyncRes )
		{
			var param = ( AsyncStateParam )asyncRes.AsyncState;
			var request = param.Request;
			var state = param.State;

			var resultResponse = ( Response )null;
			try {

				using( var webResponse = request.EndGetResponse( asyncRes ) ) {

					// A null state gets a throwaway object so the progress updates still have a
					// target.
					resultResponse = CreateResponse( webResponse, state != null? state : new RequestAsyncState() );
					
				}
			}
			catch( Exception err ) {
				resultResponse = new Response( err.Message );
			}

			yield return resultResponse;
		}

		private WebRequest CreateRequest()
		{
			var url = RequestUrl.TrimStart();
			if( url.StartsWith( "https:" ) ) CheckCertificateCallback();

			var request = WebRequest.Create( this.RequestUrl );
			// The POST body is written, and the method switched to POST, before credentials and
			// hooks are applied, and only when POST parameters exist.
			PreparePostData( request );
			if( this.m_credentials != null ) request.Credentials = m_credentials;

			if( m_prepareWebRequest != null )
				m_prepareWebRequest( request );

			return request;
		}

		private void PreparePostData( WebRequest request )
		{
			var pars = PrepareParameters( RequestParameterMethod.Post );
			if( pars.Count > 0 ) {

				var s = string.Join( "&", pars.ToArray() );
				var data = System.Text.Encoding.UTF8.GetBytes( s );

				request.Method = "POST";

				request.ContentType = "application/x-www-form-urlencoded";
				request.ContentLength = data.Length;
				using( var requestStream = request.GetRequestStream() ) {
					requestStream.Write( data, 0, data.Length );
				}

			}
		}

		public IAsyncOpBase<Response> GetResponse( RequestAsyncState state )
		{
			var asyncOp = Singleton<Async>.Instance.Create<IAsyncResult, Response>( asyncRes => MakeResponseAsync( asyncRes ) );
			var request = CreateRequest();
			request.BeginGetResponse( asyncOp.Run, new AsyncStateParam( request, state ) );
			return asyncOp;
		}
		public Response GetResponse()
		{
			// Failures while building the request, including writing the POST body, happen outside
			// the try and are not turned into an error Response.
			var request = CreateRequest();

			var resultResponse = ( Response )null;
			try {
				using( var response = request.GetResponse() ) {
					resultResponse = CreateResponse( response, new RequestAsyncState() );
				}
			}
			catch( Exception err ) {
				resultResponse = new Response( err.Message );
			}
			return resultResponse;
		}

	}

}
