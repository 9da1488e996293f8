// Stand-in for Microsoft Visio: its active document.
namespace DesktopPrograms
{
    public class VisioDocument
    {
        public string FullName { get; set; }
    }
}
