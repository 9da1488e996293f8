using ClientPlugins.Timelines.WebSource.Dto;
using ClientPlugins.Timelines.WebSource.Wizard;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ClientPlugins.Timelines.WebSource
{
    public static class HttpHelper
    {
        /// <summary>
        /// Asks the address for its timeline between the two times, as the current user when no user name is given,
        /// else as the given user.
        /// </summary>
        public static async Task<TimelineDto> GetTimelineAsync(WebSourceTimelineSourceAddress address, DateTime fromTime, DateTime toTime)
        {
            var handler = new HttpClientHandler();
            if (address.Username == null)
            {
                handler.UseDefaultCredentials = true;
            }
            else
            {
                handler.Credentials = new NetworkCredential(address.Username, address.Password);
            }

            using (var client = new HttpClient(handler))
            using (var response = await client.GetAsync(WebSourceUrlFactory.GetTimelineQuery(address.Url, fromTime, toTime)))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<TimelineDto>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
