using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    /// <summary>How tag source settings are written in the new database: their members in snake_case.</summary>
    public static class AppJsonConvenrtSettings
    {
        public static readonly JsonSerializerSettings SnakeCaseSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        public static string ConvertToJson(this object value, JsonSerializerSettings settings)
        {
            return JsonConvert.SerializeObject(value, settings);
        }
    }
}
