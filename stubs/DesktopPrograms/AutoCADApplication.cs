// Stand-in for Autodesk AutoCAD (a desktop program reached through COM): "AutoCAD.Application.json" holds its open
// drawing, e.g. {"FullName": "C:\\Drawings\\Plan.dwg"}.
using System.Runtime.InteropServices;

namespace DesktopPrograms
{
    [ProgId("AutoCAD.Application")]
    public class AutoCADApplication : StandInProgram
    {
        public AutoCADApplication()
        {
            Document = Load<AutoCADDocument>("AutoCAD.Application");
        }

        public AutoCADDocument Document { get; }
    }
}
