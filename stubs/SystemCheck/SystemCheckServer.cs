// Stand-in for the system-check web service that validates an installation: on 127.0.0.1 only, it always refuses.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace SystemCheck
{
    /// <summary>
    /// Answers every request at its address with {"returnCode": 2, "message": ...}: this installation is never validated here.
    /// </summary>
    public sealed class SystemCheckServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public SystemCheckServer(string url)
        {
            if (!new Uri(url).IsLoopback) throw new ArgumentException("the system-check stand-in serves 127.0.0.1 only: " + url);
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                byte[] body = Encoding.UTF8.GetBytes("{\"returnCode\": 2, \"message\": \"Installation not validated by the system check\"}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
