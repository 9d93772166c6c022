// Stand-in for the HTTP library the bookshelf loader uses (namespace HTTP): Request, Response and
// a DiskCache whose Fetch does a real, synchronous GET (3 s timeout) and keeps the body at
// Application.persistentDataPath + "/bscache/" + folder + "/" + fileName.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace HTTP
{
	public class Response
	{
		public int status;
		public string message;
		public byte[] bytes;

		public string Text
		{
			get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); }
		}
	}

	public class Request
	{
		public string method;
		public string url;
		/// <summary>Null until an answer arrives; stays null when there was none.</summary>
		public Response response;
		public bool isDone;

		public Request(string method, string url)
		{
			this.method = method;
			this.url = url;
		}

		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

		/// <summary>Sends the request and waits for the answer. Any failure (bad URL, no
		/// connection, timeout) leaves response null.</summary>
		public void Send()
		{
			response = null;
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod((method ?? "GET").ToUpperInvariant()), url))
				using (HttpResponseMessage answer = client.Send(message))
				using (MemoryStream body = new MemoryStream())
				{
					answer.Content.ReadAsStream().CopyTo(body);
					response = new Response { status = (int)answer.StatusCode, message = answer.ReasonPhrase, bytes = body.ToArray() };
				}
			}
			catch (Exception)
			{
				response = null;
			}
			isDone = true;
		}
	}

	public class DiskCacheOperation
	{
		public Request request;
		public bool isDone;
		/// <summary>True when the caller is left with the kept copy (or nothing): no answer, an
		/// error status, or a body identical to the kept copy. False when a new body was stored.</summary>
		public bool fromCache;
	}

	public class DiskCache
	{
		public static readonly DiskCache Instance = new DiskCache();

		/// <summary>Fetches the URL and keeps a successful (status below 400) body on disk.
		/// Finishes before it returns.</summary>
		public DiskCacheOperation Fetch(Request request, string folder, string fileName)
		{
			DiskCacheOperation operation = new DiskCacheOperation { request = request, fromCache = true };
			request.Send();
			Response response = request.response;
			if (response != null && response.status < 400)
			{
				try
				{
					string dir = UnityEngine.Application.persistentDataPath + "/bscache/" + folder;
					string path = dir + "/" + fileName;
					byte[] body = response.bytes ?? new byte[0];
					if (!File.Exists(path) || !File.ReadAllBytes(path).SequenceEqual(body))
					{
						Directory.CreateDirectory(dir);
						File.WriteAllBytes(path, body);
						operation.fromCache = false;
					}
				}
				catch (Exception)
				{
					// Could not store it; the kept copy (if any) is what the caller reads.
				}
			}
			operation.isDone = true;
			return operation;
		}
	}
}
