namespace Oblatix.CyveTor.Common.ServerHttp
{
    /// <summary>
    /// Asks the server for its tag combinations, unless they are still those of the given ETag.
    /// </summary>
    public class ServerHttpGetTagSourceRequest
    {
        public string ETag { get; set; }
    }
}
