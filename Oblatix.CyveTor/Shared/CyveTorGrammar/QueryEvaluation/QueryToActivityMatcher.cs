using System;
using System.Linq;
using Oblatix.CyveTor.Plugins.Activities;

namespace Oblatix.CyveTor.Shared.CyveTorGrammar.QueryEvaluation
{
    /// <summary>
    /// Tells whether an activity answers a search query: each word of the query occurs, in any case, in the activity's
    /// display name, or in its additional data when that is asked for.
    /// </summary>
    public class QueryToActivityMatcher
    {
        private readonly string[] _words;

        public QueryToActivityMatcher(MTGrammarWrapper queryParser, string query)
        {
            _words = queryParser.GetWords(query);
        }

        public bool IsSatisfiedBy(Activity activity, bool matchAdditionalData)
        {
            return _words.All(word => Contains(activity.DisplayName, word) || (matchAdditionalData && Contains(activity.AdditionalData, word)));
        }

        private static bool Contains(string text, string word)
        {
            return text != null && text.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
