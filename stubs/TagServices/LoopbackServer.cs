// Stand-in support for the servers outside the program that the stand-ins play (the tagging service, the project's
// server, the web server behind a web timeline, Google's Calendar API): a small HTTP server on 127.0.0.1. By default
// it answers a GET of "<request name>?<query>" with JSON.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace TagServices
{
    public abstract class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public void Start(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>The JSON answer to a request; null when the request is not known.</summary>
        protected virtual string Answer(string requestName, NameValueCollection query)
        {
            return null;
        }

        /// <summary>The body of the answer to a request, whose status and headers it sets.</summary>
        protected virtual string Answer(HttpListenerContext context)
        {
            var json = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString);
            context.Response.StatusCode = json == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            return json ?? "";
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                using (var response = context.Response)
                {
                    string answer;
                    try
                    {
                        answer = Answer(context);
                    }
                    catch (Exception exception)
                    {
                        Console.Error.WriteLine(exception.Message);
                        response.StatusCode = 500;
                        answer = exception.Message;
                    }

                    var body = Encoding.UTF8.GetBytes(answer);
                    response.ContentLength64 = body.Length;
                    await response.OutputStream.WriteAsync(body);
                }
            }
        }
    }
}
