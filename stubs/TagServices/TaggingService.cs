// Stand-in for the tagging service outside the program, which keeps the tag timeline: it serves the tag combinations
// of a JSON file ([{"TagCombination": ["tag", ...], "Notes": "..."}, ...]), read anew at each request, as the recent
// tags, and the timeline's timestamp: a position that moves on (with a new random value) each time the file's
// combinations change. Each combination carries the position at which it appeared.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace TagServices
{
    public class TaggingService : LoopbackServer
    {
        private readonly object _syncRoot = new object();
        private readonly string _tagsFile;
        private readonly Dictionary<string, JsonObject> _changeSequences = new Dictionary<string, JsonObject>();
        private JsonObject _timestamp;
        private int _sequence;

        public TaggingService(string tagsFile)
        {
            _tagsFile = tagsFile;
        }

        protected override string Answer(string requestName, NameValueCollection query)
        {
            lock (_syncRoot)
            {
                var entries = JsonNode.Parse(File.ReadAllText(_tagsFile)).AsArray().Select(e => e.AsObject()).ToArray();
                var keys = entries.Select(e => e.ToJsonString()).ToArray();
                if (!keys.ToHashSet().SetEquals(_changeSequences.Keys))
                {
                    _sequence++;
                    _timestamp = new JsonObject { ["Sequence"] = _sequence, ["RandomValue"] = Random.Shared.Next() };
                    foreach (var removed in _changeSequences.Keys.Except(keys).ToArray())
                    {
                        _changeSequences.Remove(removed);
                    }

                    foreach (var added in keys.Where(k => !_changeSequences.ContainsKey(k)))
                    {
                        _changeSequences[added] = _timestamp;
                    }
                }

                switch (requestName)
                {
                    case "GetCurrentTagTimelineTimestampRequest":
                        Console.WriteLine($"timestamp {_timestamp?.ToJsonString() ?? "none"}");
                        return _timestamp?.ToJsonString() ?? "null";
                    case "GetRecentTagsRequest":
                        Console.WriteLine($"{entries.Length} recent tag combinations");
                        return new JsonArray(entries.Select((e, i) => (JsonNode)new JsonObject
                        {
                            ["TagCombination"] = e["TagCombination"]?.DeepClone(),
                            ["Notes"] = e["Notes"]?.DeepClone(),
                            ["ChangeSequence"] = _changeSequences[keys[i]].DeepClone()
                        }).ToArray()).ToJsonString();
                    default:
                        return null;
                }
            }
        }
    }
}
