// Stand-in for Autodesk Robot Structural Analysis: its open project.
namespace DesktopPrograms
{
    public class RobotProject
    {
        public string FileName { get; set; }
    }
}
