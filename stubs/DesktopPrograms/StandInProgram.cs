// Stand-in support for the desktop programs that the plug-ins reach through COM (not on this machine). A program
// "runs" when the folder named by the environment variable CYVETOR_STANDINS holds a file "<ProgID>.json" with what
// the program holds (its open document, its appointments, ...); else it is not running, as COM would say.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace DesktopPrograms
{
    public abstract class StandInProgram
    {
        public const string FolderVariable = "CYVETOR_STANDINS";

        private const int MK_E_UNAVAILABLE = unchecked((int)0x800401E3);

        protected static T Load<T>(string progId)
        {
            var path = Path.Combine(Environment.GetEnvironmentVariable(FolderVariable) ?? string.Empty, progId + ".json");
            if (!File.Exists(path))
            {
                throw new COMException($"{progId} is not running.", MK_E_UNAVAILABLE);
            }

            return JsonSerializer.Deserialize<T>(File.ReadAllText(path));
        }
    }
}
