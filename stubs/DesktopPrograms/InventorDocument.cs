// Stand-in for Autodesk Inventor: its active document.
namespace DesktopPrograms
{
    public class InventorDocument
    {
        public string FullDocumentName { get; set; }
    }
}
