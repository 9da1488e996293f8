using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
	/// <summary>A project of the tag source's service, carried over as it is stored.</summary>
	public class FreshBooksProjectDto
	{
		[JsonExtensionData]
		public IDictionary<string, JToken> Values { get; set; }
	}
}
