/*
 * The document timeline's folder, which takes its default display name function at construction.
 */
using System;
using Oblatix.CyveTor.Plugins.Folders;

namespace Oblatix.CyveTor.Plugins.Timelines.Documents
{
    public class DocumentFolder : Folder
    {
        public DocumentFolder(Func<Folder, string> getDefaultDisplayName) : base(getDefaultDisplayName)
        {
        }
    }
}
