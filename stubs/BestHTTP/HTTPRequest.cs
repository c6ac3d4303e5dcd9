// Stand-in for the BestHTTP asset (HTTP client): real requests on HttpClient, callbacks run on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// This stub has only three methods, while BestHTTP's HTTPMethods also has Head, Delete, Patch
	/// and others.
	/// </summary>
	public enum HTTPMethods { Get, Post, Put }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Uri uri;
		readonly HTTPMethods method;
		readonly OnRequestFinishedDelegate callback;
		List<KeyValuePair<string, string>> fields;

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

		public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.method = method;
			this.callback = callback;
		}

		// Fields go as a url-encoded form body.
		public void AddField(string fieldName, string value)
		{
			if (fields == null) fields = new List<KeyValuePair<string, string>>();
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public HTTPRequest Send()
		{
			Engine.Track(Run());
			return this;
		}

		async Task Run()
		{
			HTTPResponse response = null;
			try {
				var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
				if (fields != null) message.Content = new FormUrlEncodedContent(fields);
				using (var reply = await Client.SendAsync(message).ConfigureAwait(false)) {
					response = new HTTPResponse((int)reply.StatusCode, await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				}
			} catch (Exception) {
				// A request that failed before any answer came gets a null response.
			}
			Engine.Post(() => { if (callback != null) callback(this, response); });
		}
	}

	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		readonly byte[] data;
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		public string DataAsText { get { return Encoding.UTF8.GetString(data); } }

		public Texture2D DataAsTexture2D {
			get {
				var texture = new Texture2D(0, 0);
				texture.LoadImage(data);
				return texture;
			}
		}

		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			this.data = data;
		}
	}
}
