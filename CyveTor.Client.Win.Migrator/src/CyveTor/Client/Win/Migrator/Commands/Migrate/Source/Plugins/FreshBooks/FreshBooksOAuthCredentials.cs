using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
	/// <summary>The tag source's sign-in with its service, carried over as it is stored.</summary>
	public class FreshBooksOAuthCredentials
	{
		[JsonExtensionData]
		public IDictionary<string, JToken> Values { get; set; }
	}
}
