/*
 * Turns an XML text blob into name/value pairs, one for each usable child element of its root.
 * Related activity ids are translated through a map the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class SourceEntityTextDataHelper
	{
		public static IEnumerable<KeyValuePair<string, object>> GetMappedValuesFromTextData(string textData, Dictionary<int, int> relatedActivityIdMap)
		{
			if (string.IsNullOrEmpty(textData) == false)
			{
				// A leading U+FEFF byte-order mark is removed so that the parser sees the root
				// element first.
				if (textData.StartsWith("\ufeff", StringComparison.Ordinal))
				{
					textData = textData.Substring(1);
				}
			}

			// Null or empty text yields an empty sequence. Because this is an iterator, malformed
			// XML throws from Parse only when enumeration begins.
			var document = string.IsNullOrEmpty(textData) == false ? XElement.Parse(textData) : null;
			if (document != null)
			{
				foreach (var element in document.Elements())
				{
					// Self-closing or empty elements, and any element named "corrupt", produce no
					// pair.
					if (element.IsEmpty == true || element.Name.LocalName == "corrupt")
					{
						continue;
					}
					
					object value;
					if (element.Name.LocalName == "relatedactivity_id")
					{
						int oldActivityId;
						// An unparsable id, or one missing from the map, drops the element. With
						// the map {5→12}, <relatedactivity_id>5</relatedactivity_id> yields
						// ("relatedactivity_id", 12) as a boxed int, while 7 is skipped.
						if (int.TryParse(element.Value, out oldActivityId) == false || relatedActivityIdMap.ContainsKey(oldActivityId) == false)
						{
							continue;
						}

						value = relatedActivityIdMap[oldActivityId];
					}
					else
					{
						// All other elements keep their text value as a string.
						value = element.Value;
					}
					
					yield return new KeyValuePair<string, object>(element.Name.LocalName, value);
				}
			}
		}
	}
}
