// Stand-in for the maker's products server: a static file server on the loopback address over
// stubs/ProductsServer/files (each app's items list under <bundle id>/<platform>/items.xml,
// products.xml and each product's covers). GET answers a file's bytes, or 404.
using System;
using System.IO;
using System.Net;
using System.Threading;

public class ProductsServer
{
	readonly HttpListener listener = new HttpListener();
	readonly string root;

	/// <summary>Serves the folder root at url (such as http://127.0.0.1:8642) until Stop.</summary>
	public ProductsServer(string url, string root)
	{
		this.root = Path.GetFullPath(root) + Path.DirectorySeparatorChar;
		listener.Prefixes.Add(url.TrimEnd('/') + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
			using (HttpListenerResponse response = context.Response)
			{
				if (path.StartsWith(root) && File.Exists(path))
				{
					byte[] body = File.ReadAllBytes(path);
					response.ContentLength64 = body.Length;
					response.OutputStream.Write(body, 0, body.Length);
				}
				else response.StatusCode = 404;
			}
		}
	}

	public void Stop() { listener.Close(); }
}
