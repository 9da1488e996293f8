using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Synchronization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblatix.CyveTor.Shared.AppSettings;

namespace Oblatix.CyveTor.Common.Messaging
{
    /// <summary>
    /// Sends requests to a service over HTTP: a request is a GET of its type's name below the service's address,
    /// its properties the query; the answer is JSON. This one sends to the server of the settings.
    /// </summary>
    public class MessageClient
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly Func<string> _getAddress;

        public MessageClient(GlobalAppSettings globalAppSettings) : this(() => globalAppSettings.GetSnapshot().GetServer()?.Url)
        {
        }

        protected MessageClient(Func<string> getAddress)
        {
            _getAddress = getAddress;
        }

        public async Task<TResponse> GetAsync<TResponse>(object request, CancellationToken cancellationToken)
        {
            var address = _getAddress() ?? throw new InvalidOperationException($"No address is set for {request.GetType().Name}.");
            var query = string.Join("&", JObject.FromObject(request).Properties()
                .Where(p => p.Value.Type != JTokenType.Null)
                .Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value.ToString())));
            var uri = new Uri(new Uri(address.TrimEnd('/') + "/"), request.GetType().Name + (query.Length == 0 ? "" : "?" + query));

            using (var response = await HttpClient.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
            }
        }
    }
}
