// Stand-in for Unity's WWW and WWWForm: real HTTP over HttpClient, finished at the end of a frame by FrameLoop.pumps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction
	{
		/// <summary>How long the end-of-frame pump waits for the answer (real time) before it gives a timeout.</summary>
		public const int WaitMilliseconds = 10000;
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task<(byte[] body, string error)> call;
		byte[] body;
		string failure;
		bool done, disposed;

		public WWW(string url) : this(url, HttpMethod.Get, null, null) { }
		public WWW(string url, WWWForm form) : this(url, HttpMethod.Post, form.data, form.headers["Content-Type"]) { }
		public WWW(string url, byte[] postData) : this(url, HttpMethod.Post, postData ?? new byte[0], "application/x-www-form-urlencoded") { }

		WWW(string url, HttpMethod method, byte[] data, string contentType)
		{
			Uri target = Target(url, out string error);
			call = error != null ? Task.FromResult<(byte[], string)>((null, error))
				: target.IsFile ? Task.FromResult(ReadFile(target.LocalPath))
				: Task.Run(() => Send(target, method, data, contentType, cancel.Token));
			FrameLoop.pumps.Add(Pump);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public override bool keepWaiting { get { return !done; } }
		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && body != null ? body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		/// <summary>The bundle the downloaded file names (see AssetBundle), or null: for a failed download or any other answer.</summary>
		public AssetBundle assetBundle { get { return bundle ?? (bundle = done && failure == null && body != null ? AssetBundle.FromFile(text) : null); } }
		AssetBundle bundle;

		/// <summary>Drops the request; one still under way never finishes (whoever disposed it reports the failure).</summary>
		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			cancel.Cancel();
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s ?? ""); }

		/// <summary>At the end of the frame: waits for the answer (at most WaitMilliseconds) and marks the request done.</summary>
		bool Pump()
		{
			if (disposed) return true;
			if (!call.Wait(WaitMilliseconds))
			{
				cancel.Cancel();
				failure = "Request timeout";
			}
			else (body, failure) = call.Result;
			done = true;
			return true;
		}

		/// <summary>The URL to reach: GAME_SERVER_URL's scheme, host and port over http(s) URLs (none while the device is
		/// offline); file URLs as they are.</summary>
		static Uri Target(string url, out string error)
		{
			error = null;
			if (url == null || !url.Contains("://") || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { error = "Malformed URL"; return null; }
			if (uri.IsFile) return uri;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) { error = "Unsupported protocol"; return null; }
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (Application.NetworkOff || string.IsNullOrEmpty(server)) { error = "Cannot resolve destination host"; return null; }
			if (!Uri.TryCreate(server, UriKind.Absolute, out Uri s)) { error = "Cannot resolve destination host"; return null; }
			return new UriBuilder(uri) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri;
		}

		static (byte[], string) ReadFile(string path)
		{
			return File.Exists(path) ? (File.ReadAllBytes(path), null) : (null, "Couldn't open file " + path);
		}

		static async Task<(byte[], string)> Send(Uri target, HttpMethod method, byte[] data, string contentType, CancellationToken token)
		{
			try
			{
				using HttpRequestMessage request = new HttpRequestMessage(method, target);
				if (data != null)
				{
					request.Content = new ByteArrayContent(data);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false);
				byte[] answer = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				int code = (int)response.StatusCode;
				return (answer, code >= 400 ? code + " " + response.ReasonPhrase : null);
			}
			catch (HttpRequestException e)
			{
				return (null, e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host");
			}
			catch (OperationCanceledException) { return (null, "Request timeout"); }
			catch (Exception e) { return (null, e.Message); }
		}
	}

	public sealed class WWWForm
	{
		readonly MemoryStream parts = new MemoryStream();
		readonly string boundary = "StandInBoundary" + Guid.NewGuid().ToString("N");

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + (fileName ?? fieldName + ".dat") + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			parts.Write(contents ?? new byte[0]);
			Write("\r\n");
		}

		/// <summary>The body: the multipart parts and the closing boundary, or nothing when no part was added.</summary>
		public byte[] data
		{
			get
			{
				if (parts.Length == 0) return new byte[0];
				byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
				byte[] all = new byte[parts.Length + end.Length];
				parts.ToArray().CopyTo(all, 0);
				end.CopyTo(all, parts.Length);
				return all;
			}
		}
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", parts.Length == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary } }; }
		}

		void Write(string s) { parts.Write(Encoding.UTF8.GetBytes(s)); }
	}
}
