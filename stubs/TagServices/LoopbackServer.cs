// Stand-in support for the services outside the program that the tag sources ask (the tagging service, the
// project's server): a small HTTP server on 127.0.0.1 answering a GET of "<request name>?<query>" with JSON.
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
        protected abstract string Answer(string requestName, NameValueCollection query);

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
                    try
                    {
                        var json = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString);
                        response.StatusCode = json == null ? 404 : 200;
                        response.ContentType = "application/json";
                        var body = Encoding.UTF8.GetBytes(json ?? "");
                        await response.OutputStream.WriteAsync(body);
                    }
                    catch (Exception exception)
                    {
                        Console.Error.WriteLine(exception.Message);
                        response.StatusCode = 500;
                    }
                }
            }
        }
    }
}
