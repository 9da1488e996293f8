using Newtonsoft.Json;

namespace CyveTor.Shared.Helpers
{
    public static class JsonSettings
    {
        /// <summary>How the program reads its stored JSON documents: members it does not know are left out.</summary>
        public static readonly JsonSerializerSettings Serializer = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
