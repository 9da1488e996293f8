using Oblatix.CyveTor.Shared;

namespace Oblatix.CyveTor.Common.ServerHttp
{
    /// <summary>
    /// The server's answer: its tag combinations, none when nothing changed since the ETag asked with, or the error it met.
    /// </summary>
    public class ServerHttpGetTagSourceResponse
    {
        public ServerTagCombinationList ServerTagCombinationList { get; set; }

        public ExceptionInfo Exception { get; set; }
    }
}
