// Stand-in for Microsoft Visio (a desktop program reached through COM): "Visio.Application.json" holds its active
// document, e.g. {"FullName": "C:\\Diagrams\\Flow.vsdx"}.
using System.Runtime.InteropServices;

namespace DesktopPrograms
{
    [ProgId("Visio.Application")]
    public class VisioApplication : StandInProgram
    {
        public VisioApplication()
        {
            ActiveDocument = Load<VisioDocument>("Visio.Application");
        }

        public VisioDocument ActiveDocument { get; }
    }
}
