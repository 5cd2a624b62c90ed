/*
 * Serves a folder over HTTP on a loopback port for tests. The constructor picks a free port,
 * starts an HttpListener on it and starts a background thread that answers requests one at a time
 * until Dispose closes the listener. A URL ending in "/" for an existing folder gets an HTML
 * listing of its subfolders and files, and an existing file is sent after FileDelay. Anything else
 * gets 404.
 */
namespace EvraRen.Tests.Utilities
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// A web server on 127.0.0.1 for tests: it serves the files of a folder and answers a folder
    /// URL with the listing nginx's autoindex writes (its layout, UTC times); a missing path gets
    /// 404. Disposing stops it.
    /// </summary>
    public sealed class AutoindexServer : IDisposable
    {
        private readonly string _root;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public AutoindexServer(string root)
        {
            _root = root;
            // Binding to port 0 lets the system choose a free port. The probe is stopped so the
            // HttpListener can take that port for RootUri.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            RootUri = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(RootUri.AbsoluteUri);
            _listener.Start();
            // A background thread does not keep the test process alive while it is still blocked
            // in GetContext.
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public Uri RootUri { get; }

        /// <summary>How long each file is held before it is sent, as over a slow line.</summary>
        public TimeSpan FileDelay { get; set; }

        public void Dispose()
        {
            _listener.Close();
            // Join waits at most two seconds for Serve to return after Close makes GetContext
            // throw.
            _thread.Join(2000);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // Any exception from GetContext, as after Close, ends the loop and with it the
                    // thread.
                    return;
                }
                using (var response = context.Response)
                {
                    // Mono's Dispose closes the connection: say so, or the client reuses it for its
                    // next request and, when it is quicker than the close, gets ReceiveFailure.
                    response.KeepAlive = false;
                    // Unescaping maps "%20" back to a space so the name matches the file on disk.
                    // The leading slash is trimmed because Path.Combine would otherwise return the
                    // rooted URL path alone.
                    var urlPath = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                    var path = Path.Combine(_root, urlPath.TrimStart('/'));
                    byte[] body;
                    // A folder is listed only when its URL ends with "/". The same folder without
                    // the slash matches neither branch and gets 404.
                    if (urlPath.EndsWith("/") && Directory.Exists(path))
                        body = Encoding.UTF8.GetBytes(Listing(urlPath, path));
                    else if (File.Exists(path))
                    {
                        Thread.Sleep(FileDelay);
                        body = File.ReadAllBytes(path);
                    }
                    else
                    {
                        response.StatusCode = 404;
                        body = Encoding.UTF8.GetBytes("<html><body>404 Not Found</body></html>");
                    }
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        private static string Listing(string urlPath, string folder)
        {
            var text = new StringBuilder();
            text.Append("<html>\r\n<head><title>Index of " + urlPath + "</title></head>\r\n<body>\r\n");
            text.Append("<h1>Index of " + urlPath + "</h1><hr><pre><a href=\"../\">../</a>\r\n");
            // Folders are listed before files, and each group is sorted ordinally, so "B" comes
            // before "a".
            foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
                text.Append(Row(Path.GetFileName(dir) + "/", Directory.GetLastWriteTimeUtc(dir), "-"));
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                text.Append(Row(Path.GetFileName(file), File.GetLastWriteTimeUtc(file), new FileInfo(file).Length.ToString(CultureInfo.InvariantCulture)));
            text.Append("</pre><hr></body>\r\n</html>\r\n");
            return text.ToString();
        }

        private static string Row(string name, DateTime timeUtc, string size)
        {
            var link = "<a href=\"" + Uri.EscapeUriString(name) + "\">" + WebUtility.HtmlEncode(name) + "</a>";
            // The name is padded so the time starts at column 51, with at least one space after
            // longer names; "a.txt" (5 characters) gets 46 spaces. The size, or "-" for a folder,
            // is right-aligned in 20 characters.
            return link + new string(' ', Math.Max(1, 51 - name.Length)) + timeUtc.ToString("dd-MMM-yyyy HH:mm", CultureInfo.InvariantCulture) + size.PadLeft(20) + "\r\n";
        }
    }
}
