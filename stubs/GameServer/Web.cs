// Stands in for the game's server: the HTTP side on 127.0.0.1. The notice list at the path the game
// names (GameApp.LoadNotice), read from Notices/list.txt beside the program, and the notices in that
// folder; the page of the client version served, where SC_VERDESC sends a client of another version;
// and the pages that Config.dat's URL functions point at: replay upload and download, feedback
// (written to the console), the privacy page. Form fields come url-encoded, as WWWForm posts them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class Web : IDisposable
    {
        private const string Privacy = "This server keeps accounts, towns, replays and feedback in memory only, and passes nothing on.";

        /// <summary>The page of the client version served.</summary>
        public const string ClientPage = "/client";

        private const string NoticePages = "/notices/";

        private static readonly string msNotices = Path.Combine(AppContext.BaseDirectory, "Notices");

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, string> mReplays = new Dictionary<string, string>();
        private readonly string mVersion;

        public Web(int port, string version)
        {
            mListener.Prefixes.Add(Address(port) + "/");
            mVersion = version;
        }

        public static string Address(int port)
        {
            return "http://127.0.0.1:" + port;
        }

        public void Start()
        {
            mListener.Start();
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            mListener.Close();
        }

        private void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                NameValueCollection form = HttpUtility.ParseQueryString(context.Request.Url.Query);
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));

                string reply = string.Empty;
                string path = context.Request.Url.AbsolutePath;
                if (path == "/xampp/noticelist.php")
                {
                    // "picture address^text address^…", one pair per notice (WindowAnnouncements.InitInfo).
                    reply = File.ReadAllText(Path.Combine(msNotices, "list.txt"));
                }
                else if (path.StartsWith(NoticePages) && File.Exists(Path.Combine(msNotices, Path.GetFileName(path))))
                {
                    reply = File.ReadAllText(Path.Combine(msNotices, Path.GetFileName(path)));
                }
                else if (path == ClientPage)
                {
                    reply = "The client of version " + mVersion + ".";
                }
                else if (path == "/replay/upload")
                {
                    mReplays[form["Id"] ?? string.Empty] = form["Video"];
                    reply = "1";
                }
                else if (path == "/replay/download")
                {
                    // "-1" tells the game there is no such replay.
                    if (!mReplays.TryGetValue(form["Id"] ?? string.Empty, out reply))
                        reply = "-1";
                }
                else if (path == "/feedback")
                {
                    Console.WriteLine("feedback from " + form["Name"] + " (" + form["Id"] + "): " + form["Content"]);
                    reply = "1";
                }
                else if (path == "/privacy")
                {
                    reply = Privacy;
                }
                else
                {
                    context.Response.StatusCode = 404;
                }

                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
