using System;
using System.IO;

namespace Oblatix.CyveTor.Shared.SystemInformation
{
    /// <summary>The machine the program runs on, as the program sees it.</summary>
    public class SystemEnvironment
    {
        public static readonly SystemEnvironment Current = new SystemEnvironment();

        /// <summary>Where the program keeps its data unless it is told otherwise.</summary>
        public string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyveTor");
    }
}
