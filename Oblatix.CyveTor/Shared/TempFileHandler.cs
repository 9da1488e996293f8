using System;
using System.IO;

namespace Oblatix.CyveTor.Shared
{
    public class TempFileHandler
    {
        /// <summary>A file name made from the given one that no other call gives.</summary>
        public string GetUniqueTempFileName(string fileName)
        {
            return $"{Path.GetFileNameWithoutExtension(fileName)}_{Guid.NewGuid():N}{Path.GetExtension(fileName)}";
        }
    }
}
