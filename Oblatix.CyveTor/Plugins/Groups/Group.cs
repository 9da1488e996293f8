/*
 * A timeline group with a key, display key, color, Icon16 bytes and an optional folder, whose
 * display name falls back to a function given at construction.
 */
using System;
using Oblatix.CyveTor.Plugins.Folders;

namespace Oblatix.CyveTor.Plugins.Groups
{
    public class Group : TimelineEntity
    {
        private readonly Func<Group, string> _getDefaultDisplayName;
        private string _displayName;

        public Group(Func<Group, string> getDefaultDisplayName = null)
        {
            _getDefaultDisplayName = getDefaultDisplayName;
        }

        public int GroupId { get; set; }

        public string Key { get; set; }

        public string DisplayName
        {
            // The default function is called anew on each read, so nothing is cached; with no name
            // and no function the result is null.
            get => _displayName ?? _getDefaultDisplayName?.Invoke(this);
            set => _displayName = value;
        }

        /// <summary>True while no display name of its own is set, so the default one is shown.</summary>
        public bool IsDisplayNameDefault => _displayName == null;

        public string DisplayKey { get; set; }

        public int Color { get; set; }

        public byte[] Icon16 { get; set; }

        public Folder Folder { get; set; }
    }
}
