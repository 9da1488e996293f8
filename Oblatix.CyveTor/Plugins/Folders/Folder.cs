/*
 * A colored timeline folder found by Key, whose display name is the one set, else the result of
 * the optional default function, else null.
 */
using System;

namespace Oblatix.CyveTor.Plugins.Folders
{
    public class Folder : TimelineEntity
    {
        private readonly Func<Folder, string> _getDefaultDisplayName;
        private string _displayName;

        public Folder(Func<Folder, string> getDefaultDisplayName = null)
        {
            _getDefaultDisplayName = getDefaultDisplayName;
        }

        public int FolderId { get; set; }

        public string Key { get; set; }

        public string DisplayName
        {
            get => _displayName ?? _getDefaultDisplayName?.Invoke(this);
            set => _displayName = value;
        }

        public int Color { get; set; }
    }
}
