// Stand-in for the project's server outside the program, as far as its tags go: it serves the tag combinations of a
// JSON file ([["tag", ...], ...]), read anew at each request, with an ETag made from the file's content; asked with the
// current ETag it answers that nothing is new.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace TagServices
{
    public class ProjectServer : LoopbackServer
    {
        private readonly string _tagsFile;

        public ProjectServer(string tagsFile)
        {
            _tagsFile = tagsFile;
        }

        protected override string Answer(string requestName, NameValueCollection query)
        {
            if (requestName != "ServerHttpGetTagSourceRequest")
            {
                return null;
            }

            var content = File.ReadAllBytes(_tagsFile);
            var eTag = Convert.ToHexString(SHA256.HashData(content), 0, 8);
            if (query["ETag"] == eTag)
            {
                Console.WriteLine($"ETag {eTag}: nothing new");
                return "{}";
            }

            var tagCombinations = JsonNode.Parse(content);
            Console.WriteLine($"ETag {query["ETag"] ?? "none"}: {tagCombinations.AsArray().Count} tag combinations, ETag {eTag}");
            return new JsonObject { ["ServerTagCombinationList"] = new JsonObject { ["TagCombinations"] = tagCombinations, ["ETag"] = eTag } }.ToJsonString();
        }
    }
}
