// Stand-in for Autodesk AutoCAD: its open drawing.
namespace DesktopPrograms
{
    public class AutoCADDocument
    {
        public string FullName { get; set; }
    }
}
