// Stand-in for the Dropbox service behind Boxit2.BoxitClient: an HTTP server on 127.0.0.1 that
// keeps the files in a folder and answers only the calls BoxitClient makes (download,
// get_thumbnail, upload, get_metadata, delete, create_folder). Any token is accepted.
// Run: dotnet run --project stubs/DropboxService -- [PORT] [FOLDER]   (default 8714 ./dropbox)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class DropboxService : IDisposable {
	private HttpListener listener = new HttpListener();
	private string folder;
	public int port;

	/// <summary>Starts serving; port 0 picks a free one.</summary>
	public DropboxService(int port, string folder) {
		if (port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		this.port = port;
		this.folder = Path.GetFullPath(folder);
		Directory.CreateDirectory(this.folder);
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Close();
	}

	/// <summary>Stops serving like Stop; a test's using stops it even when an assertion fails.</summary>
	public void Dispose() {
		Stop();
	}

	public static void Main(string[] args) {
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DROPBOX_PORT") ?? "8714";
		DropboxService service = new DropboxService(int.Parse(port), args.Length > 1 ? args[1] : "dropbox");
		Console.WriteLine("Dropbox stand-in on http://127.0.0.1:" + service.port + "/ keeping files in " + service.folder);
		Thread.Sleep(Timeout.Infinite);
	}

	private void Serve() {
		while (true) {
			HttpListenerContext c;
			try {
				c = listener.GetContext();
			} catch {
				return;
			}
			try {
				Answer(c);
			} catch (Exception e) {
				Reply(c, 500, Encoding.UTF8.GetBytes(e.Message));
			}
		}
	}

	private void Answer(HttpListenerContext c) {
		MemoryStream body = new MemoryStream();
		c.Request.InputStream.CopyTo(body);
		string call = c.Request.Url.AbsolutePath;
		string arg = c.Request.Headers["Dropbox-API-Arg"] ?? c.Request.QueryString["arg"];
		if (arg == null) {
			arg = Encoding.UTF8.GetString(body.ToArray());
		}
		string path = JsonDocument.Parse(arg).RootElement.GetProperty("path").GetString();
		string local = Path.Combine(folder, path.TrimStart('/'));
		bool exists = File.Exists(local) || Directory.Exists(local);
		if (call == "/2/files/upload") {
			if (!Directory.Exists(Path.GetDirectoryName(local))) {
				NotFound(c, path);
				return;
			}
			File.WriteAllBytes(local, body.ToArray());
		} else if (call == "/2/files/create_folder") {
			if (exists) {
				Reply(c, 409, Encoding.UTF8.GetBytes("{\"error_summary\": \"path/conflict/folder/\"}"));
				return;
			}
			Directory.CreateDirectory(local);
		} else if (!exists) {
			NotFound(c, path);
			return;
		} else if (call == "/2/files/download" || call == "/2/files/get_thumbnail") {
			Reply(c, 200, File.ReadAllBytes(local));
			return;
		} else if (call != "/2/files/get_metadata" && call != "/2/files/delete") {
			Reply(c, 400, Encoding.UTF8.GetBytes("unknown call " + call));
			return;
		}
		bool isFile = File.Exists(local);
		// Folders get server_modified and size here too, and no entry gets id or path fields;
		// Dropbox folder metadata has neither of the first two.
		string json = JsonSerializer.Serialize(new {
			tag = isFile ? "file" : "folder",
			name = Path.GetFileName(local),
			server_modified = Time(local),
			size = isFile ? new FileInfo(local).Length : 0,
		}).Replace("\"tag\"", "\".tag\"");
		if (call == "/2/files/delete") {
			if (isFile) {
				File.Delete(local);
			} else {
				Directory.Delete(local, true);
			}
		}
		Reply(c, 200, Encoding.UTF8.GetBytes(json));
	}

	private static string Time(string local) {
		return File.GetLastWriteTimeUtc(local).ToString("yyyy-MM-ddTHH:mm:ssZ");
	}

	private static void NotFound(HttpListenerContext c, string path) {
		Reply(c, 409, Encoding.UTF8.GetBytes("{\"error_summary\": \"path/not_found/\", \"path\": \"" + path + "\"}"));
	}

	private static void Reply(HttpListenerContext c, int status, byte[] data) {
		c.Response.StatusCode = status;
		c.Response.OutputStream.Write(data, 0, data.Length);
		c.Response.Close();
	}
}
