// Stand-in for the HTTP library the bookshelf loader uses (namespace HTTP): Request with its
// Response, and a DiskCache whose Fetch does a real GET (3 s timeout) before it returns and keeps
// the body at Application.persistentDataPath + "/bscache/" + folder + "/" + fileName.
using System;
using System.IO;
using System.Net.Http;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] bytes;
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

		public string method;
		public string url;
		/// <summary>Null until an answer arrives; stays null when there was none.</summary>
		public Response response;

		public Request(string method, string url)
		{
			this.method = method;
			this.url = url;
		}

		/// <summary>Sends the request and waits for the answer; any failure (bad URL, no
		/// connection, timeout) leaves response null.</summary>
		public void Send()
		{
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), url))
				using (HttpResponseMessage answer = client.Send(message))
				using (MemoryStream body = new MemoryStream())
				{
					answer.Content.ReadAsStream().CopyTo(body);
					response = new Response { status = (int)answer.StatusCode, bytes = body.ToArray() };
				}
			}
			catch (Exception)
			{
				response = null;
			}
		}
	}

	public class DiskCacheOperation
	{
		public Request request;
		public bool isDone;
		/// <summary>True when the caller is left with the kept copy (or none): no answer or an
		/// error status. False when a new body was kept.</summary>
		public bool fromCache;
	}

	public class DiskCache
	{
		public static readonly DiskCache Instance = new DiskCache();

		/// <summary>Fetches the URL and keeps a body with a status below 400; done when it returns.</summary>
		public DiskCacheOperation Fetch(Request request, string folder, string fileName)
		{
			DiskCacheOperation operation = new DiskCacheOperation { request = request, fromCache = true, isDone = true };
			request.Send();
			if (request.response != null && request.response.status < 400)
			{
				string dir = UnityEngine.Application.persistentDataPath + "/bscache/" + folder;
				Directory.CreateDirectory(dir);
				File.WriteAllBytes(dir + "/" + fileName, request.response.bytes);
				operation.fromCache = false;
			}
			return operation;
		}
	}
}
