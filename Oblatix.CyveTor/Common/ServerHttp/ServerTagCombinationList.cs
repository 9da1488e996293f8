namespace Oblatix.CyveTor.Common.ServerHttp
{
    /// <summary>
    /// The server's tag combinations, each a list of tags, with the ETag of this version of them.
    /// </summary>
    public class ServerTagCombinationList
    {
        public string[][] TagCombinations { get; set; }

        public string ETag { get; set; }
    }
}
