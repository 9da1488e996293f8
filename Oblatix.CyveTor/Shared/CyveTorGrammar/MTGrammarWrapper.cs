using System;

namespace Oblatix.CyveTor.Shared.CyveTorGrammar
{
    /// <summary>
    /// Reads a search query: its words, split at white space.
    /// </summary>
    public class MTGrammarWrapper
    {
        public string[] GetWords(string query)
        {
            return query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
