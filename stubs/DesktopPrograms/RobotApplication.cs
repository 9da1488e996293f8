// Stand-in for Autodesk Robot Structural Analysis (a desktop program reached through COM): "Robot.Application.json"
// holds whether its window shows and its open project, e.g. {"Visible": 1, "Project": {"FileName": "C:\\Models\\Hall.rtd"}}.
using System.Runtime.InteropServices;
using System.Text.Json;

namespace DesktopPrograms
{
    [ProgId("Robot.Application")]
    public class RobotApplication : StandInProgram
    {
        public RobotApplication()
        {
            var state = Load<JsonElement>("Robot.Application");
            Visible = state.GetProperty("Visible").GetInt32();
            Project = state.GetProperty("Project").Deserialize<RobotProject>();
        }

        public int Visible { get; }

        public RobotProject Project { get; }
    }
}
