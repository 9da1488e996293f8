/*
 * Describes a source type. Its name and priority are fixed by the constructor, with the priority
 * defaulting to 0. The help topic, icon path and description are optional and are set through
 * chainable With methods, which change this instance and return it.
 */
using System;

namespace Oblatix.CyveTor.Client.ActivityTimelines
{
    /// <summary>
    /// A kind of source that timelines are read from (the local database, a web address, a calendar, ...).
    /// </summary>
    public class SourceType
    {
        private readonly Func<string> _getDisplayName;
        private Func<string> _getDescription;

        public SourceType(string name, Func<string> getDisplayName, int priority = 0)
        {
            Name = name;
            _getDisplayName = getDisplayName;
            Priority = priority;
        }

        public string Name { get; }

        public int Priority { get; }

        public string HelpTopic { get; private set; }

        public string Icon32Path { get; private set; }

        public string GetDisplayName()
        {
            // The function is called on every request, so the name is whatever it returns at that
            // time.
            return _getDisplayName();
        }

        public string GetDescription()
        {
            // Gives null when no description function was set.
            return _getDescription?.Invoke();
        }

        public SourceType WithHelpTopic(string helpTopic)
        {
            HelpTopic = helpTopic;
            return this;
        }

        public SourceType WithIcon32Path(string icon32Path)
        {
            Icon32Path = icon32Path;
            return this;
        }

        public SourceType WithGetDescription(Func<string> getDescription)
        {
            _getDescription = getDescription;
            return this;
        }
    }
}
