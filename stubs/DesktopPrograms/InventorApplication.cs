// Stand-in for Autodesk Inventor (a desktop program reached through COM): "Inventor.Application.json" holds its
// active document, e.g. {"FullDocumentName": "C:\\Parts\\Bracket.ipt"}.
using System.Runtime.InteropServices;

namespace DesktopPrograms
{
    [ProgId("Inventor.Application")]
    public class InventorApplication : StandInProgram
    {
        public InventorApplication()
        {
            ActiveDocument = Load<InventorDocument>("Inventor.Application");
        }

        public InventorDocument ActiveDocument { get; }
    }
}
