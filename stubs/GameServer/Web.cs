// Stands in for the game's server: the HTTP side on 127.0.0.1. The notice list at the path the game
// names (GameApp.LoadNotice), and the pages that Config.dat's URL functions point at: replay upload
// and download, feedback (written to the console), the privacy page. Form fields come url-encoded,
// as WWWForm posts them.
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

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, string> mReplays = new Dictionary<string, string>();

        public Web(int port)
        {
            mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
                    // "title^text^title^text…"; this server has no announcements.
                    reply = string.Empty;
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
