using Newtonsoft.Json;

namespace ClientPlugins.Timelines.WebSource.Wizard
{
    /// <summary>
    /// Keeps a <see cref="WebSourceTimelineSourceAddress"/> in a timeline's source address, as JSON.
    /// </summary>
    public class WebSourceTimelineSourceAddressSerializer
    {
        public string Serialize(WebSourceTimelineSourceAddress address)
        {
            return JsonConvert.SerializeObject(address);
        }

        public WebSourceTimelineSourceAddress Deserialize(string sourceAddress)
        {
            return JsonConvert.DeserializeObject<WebSourceTimelineSourceAddress>(sourceAddress);
        }
    }
}
