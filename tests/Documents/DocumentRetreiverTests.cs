using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Tests.Plugins;
using DesktopPrograms;
using Oblatix.CyveTor.Common.Win32.Processes;
using Oblatix.CyveTor.Shared.Ioc;
using OpenMcdf;
using Plugins.Acrobat;
using Plugins.AutoCAD;
using Plugins.AutoDeskInventor;
using Plugins.BluebeamRevu;
using Plugins.CustomTitle;
using Plugins.Visio;
using Xunit;

namespace CyveTor.Tests.Documents
{
    // The stand-ins of the desktop programs are found through a process-wide environment variable: tests that set it share this collection.
    [Collection("DesktopPrograms")]
    public class DocumentRetreiverTests : IDisposable
    {
        private const string RulesFileName = "CustomTitleRules_ZZZ_cus_title_csv.csv";

        private readonly string _folder = Directory.CreateTempSubdirectory("documents").FullName;
        private readonly string _standIns;
        private readonly ServiceContainer _container;

        public DocumentRetreiverTests()
        {
            _standIns = Directory.CreateDirectory(Path.Combine(_folder, "standins")).FullName;
            Environment.SetEnvironmentVariable(StandInProgram.FolderVariable, _standIns);
            _container = PluginHostFixture.Load(_folder, typeof(AcrobatRetreiver).Assembly, typeof(AutoCADRetriever).Assembly, typeof(BluebeamRevuRetriever).Assembly,
                typeof(CustomTitleRetreiver).Assembly, typeof(InventorRetriever).Assembly, typeof(RobotStructuralAnalysisRetriever).Assembly, typeof(VisioRetriever).Assembly);
            Assert.NotNull(typeof(AutoCADApplication).Assembly);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(StandInProgram.FolderVariable, null);
            Directory.Delete(_folder, true);
        }

        private IDocumentRetreiver Retreiver<T>() => _container.Container.Resolve<IEnumerable<IDocumentRetreiver>>().OfType<T>().Cast<IDocumentRetreiver>().Single();

        private static ApplicationInfo Application(string processName, string title, int? processId = null, string exeFileName = "") => new ApplicationInfo(new ProcessInfo(processName, processId, exeFileName), title);

        private void StandIn(string progId, string json) => File.WriteAllText(Path.Combine(_standIns, progId + ".json"), json);

        [Fact]
        public void AutoCADRetrieverReadsTheOpenDrawingOfAnAutoCADWindow()
        {
            StandIn("AutoCAD.Application", "{\"FullName\": \"/drawings/Plan.dwg\"}");

            var document = Retreiver<AutoCADRetriever>().GetDocument(Application("acad", "Autodesk AutoCAD 2024 - [Plan.dwg]"));

            Assert.Equal(("Plan.dwg", "/drawings/Plan.dwg", "Autodesk AutoCAD"), (document.Title, document.Path, document.Application));
            Assert.Null(Retreiver<AutoCADRetriever>().GetDocument(Application("acad", "Drawing viewer")));
        }

        [Fact]
        public void InventorRetrieverKnowsInventorByItsProgramFile()
        {
            StandIn("Inventor.Application", "{\"FullDocumentName\": \"/parts/Bracket.ipt\"}");

            var document = Retreiver<InventorRetriever>().GetDocument(Application("x", "Bracket", 1, "/opt/Inventor/Bin/Inventor.exe"));

            Assert.Equal(("Bracket", "/parts/Bracket.ipt", "Inventor"), (document.Name, document.Path, document.Application));
        }

        [Fact]
        public void RobotRetrieverReadsTheProjectOfAVisibleRobot()
        {
            StandIn("Robot.Application", "{\"Visible\": 1, \"Project\": {\"FileName\": \"/models/Hall.rtd\"}}");
            var document = Retreiver<RobotStructuralAnalysisRetriever>().GetDocument(Application("Robot", "Robot"));
            Assert.Equal(("Hall.rtd", "/models/Hall.rtd", "Robot Structural Analysis"), (document.Title, document.Path, document.Application));

            StandIn("Robot.Application", "{\"Visible\": 0, \"Project\": {\"FileName\": \"/models/Hall.rtd\"}}");
            Assert.Throws<InvalidOperationException>(() => Retreiver<RobotStructuralAnalysisRetriever>().GetDocument(Application("Robot", "Robot")));
        }

        [Fact]
        public void VisioRetrieverReadsTheActiveDocumentOrFailsWhenVisioDoesNotRun()
        {
            var visio = Application("VISIO", "Flow.vsdx - Visio");
            Assert.IsType<COMException>(Record.Exception(() => Retreiver<VisioRetriever>().GetDocument(visio)).GetBaseException());

            StandIn("Visio.Application", "{\"FullName\": \"/diagrams/Flow.vsdx\"}");

            var document = Retreiver<VisioRetriever>().GetDocument(visio);
            Assert.Equal(("Flow.vsdx", "/diagrams/Flow.vsdx"), (document.Title, document.Path));
        }

        [Fact]
        public void NoRetrieverKnowsAnotherProgram()
        {
            var application = Application("gedit", "notes.txt - gedit");

            Assert.All(_container.Container.Resolve<IEnumerable<IDocumentRetreiver>>().Where(r => !(r is AcrobatRetreiver)), r => Assert.Null(r.GetDocument(application)));
        }

        [Fact]
        public void BluebeamRetrieverFindsTheNewestRecordOfTheWindowsDocumentInTheProcessExport()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", _folder);
            try
            {
                var export = Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, @"AppData\Roaming\Bluebeam Software\Revu\20\Revu\PerfMon4\77")).FullName, @"Active\Project.xml");
                WriteExport(export, ("Plan.pdf", "/old", 1), ("Plan.pdf", "/projects", 5), ("Specs.pdf", "/projects", 3));
                var retreiver = Retreiver<BluebeamRevuRetriever>();

                var document = retreiver.GetDocument(Application("perfmon", "Plan.pdf - Revu 20", 77));
                Assert.Equal(("Plan.pdf", Path.Combine("/projects", "Plan.pdf"), "Bluebeam Revu"), (document.Title, document.Path, document.Application));
                Assert.Equal("Specs.pdf", retreiver.GetDocument(Application("perfmon", "Title Specs.pdf has child window Markups", 77)).Title);
                Assert.Null(retreiver.GetDocument(Application("perfmon", "Plan.pdf - Revu 20")));
                Assert.Null(retreiver.GetDocument(Application("perfmon", "Plan.pdf - Revu 20", 78)));

                File.WriteAllBytes(export, new byte[] { 1, 0, 0, 0, 0 });
                File.SetLastWriteTime(export, DateTime.Now.AddMinutes(1));
                Assert.Null(retreiver.GetDocument(Application("perfmon", "Plan.pdf - Revu 20", 77)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        private static void WriteExport(string path, params (string Name, string Folder, int Month)[] records)
        {
            using (var writer = new BinaryWriter(File.Create(path), Encoding.ASCII))
            {
                writer.Write(1u);
                writer.Write(0L);
                writer.Write((uint)records.Length);
                foreach (var record in records)
                {
                    writer.Write(0L);
                    writer.Write((byte)0);
                    writer.Write(record.Name);
                    writer.Write(record.Folder);
                    writer.Write(new DateTime(2024, record.Month, 1).Ticks);
                    writer.Write(1);
                    writer.Write("author");
                    writer.Write(" description ");
                }
            }
        }

        [Fact]
        public void CustomTitleRulesOfThePluginsFolderAndTheDataFolderNameTheDocument()
        {
            var common = Directory.CreateDirectory(Path.Combine(_folder, "Plugins", "Plugins.CustomTitle")).FullName;
            File.WriteAllText(Path.Combine(common, RulesFileName), string.Join(Environment.NewLine,
                "# gedit, ^(.+)$", "no separator here", "gedit , ^(\\S+) \\( , , \\((.+)\\) - gedit , "));
            File.WriteAllText(Path.Combine(_folder, RulesFileName), "mousepad,^(.+) - Mousepad$,Local: $1,^(.+) - Mousepad$,in $1" + Environment.NewLine + "mousepad,^(.+)$");
            var retreiver = Retreiver<CustomTitleRetreiver>();

            var document = retreiver.GetDocument(Application("gedit", "notes.txt (~/Documents) - gedit"));
            Assert.Equal(("notes.txt", "~/Documents", PathKind.File), (document.Title, document.Path, document.PathKind));
            Assert.Equal(("todo.md", "~"), (retreiver.GetDocument(Application("GEDIT", "todo.md (~) - gedit")).Title, retreiver.GetDocument(Application("GEDIT", "todo.md (~) - gedit")).Path));
            Assert.Null(retreiver.GetDocument(Application("gedit", "Untitled")));
            Assert.Equal(("Local: todo.md", "in todo.md"), (retreiver.GetDocument(Application("mousepad", "todo.md - Mousepad")).Title, retreiver.GetDocument(Application("mousepad", "todo.md - Mousepad")).Path));
            Assert.Equal("plain", retreiver.GetDocument(Application("mousepad", "plain")).Title);
            Assert.Null(retreiver.GetDocument(Application("# gedit", "notes.txt")));
        }

        [Fact]
        public async Task CustomTitleRulesWatcherStopsWhileItTellsOfAChange()
        {
            var rules = Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "Plugins", "Plugins.CustomTitle")).FullName, RulesFileName);
            var watcher = new CustomTitleFileWatcher(rules);
            var stopped = new TaskCompletionSource<bool>();
            watcher.Changed += (sender, e) => stopped.TrySetResult(Task.Run(watcher.Stop).Wait(TimeSpan.FromSeconds(5)));
            watcher.Start();

            File.WriteAllText(rules, "gedit,^(.+)$");

            Assert.True(await stopped.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void CustomTitleTakesThePathOfTheNewestRecentFileOfThatNameFromTheJumpLists()
        {
            File.WriteAllText(Path.Combine(_folder, RulesFileName), "notepad,^(.+) - Notepad$");
            var jumpLists = Directory.CreateDirectory(Path.Combine(_folder, "Recent", "AutomaticDestinations")).FullName;
            using (var root = RootStorage.Create(Path.Combine(jumpLists, "9b9cdc69c1c24e2b.automaticDestinations-ms")))
            using (var stream = root.CreateStream("DestList"))
            {
                var destList = DestList((@"C:\Old\notes.txt", 2020), (@"C:\Users\me\notes.txt", 2024), (@"C:\Users\me\other.txt", 2025));
                stream.Write(destList, 0, destList.Length);
            }

            var retreiver = new CustomTitleRetreiver(Path.Combine(_folder, "common"), _folder, new JumpListRecentFileRetriever(Path.Combine(_folder, "Recent")));

            Assert.Equal(@"C:\Users\me\notes.txt", retreiver.GetDocument(Application("notepad", "notes.txt - Notepad")).Path);
            Assert.Equal("unsaved", retreiver.GetDocument(Application("notepad", "unsaved - Notepad")).Path);
        }

        private static byte[] DestList(params (string Path, int Year)[] entries)
        {
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(4));
            bytes.AddRange(BitConverter.GetBytes(entries.Length));
            bytes.AddRange(new byte[24]);
            foreach (var entry in entries)
            {
                var fixedPart = new byte[0x80];
                BitConverter.GetBytes(new DateTime(entry.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToFileTimeUtc()).CopyTo(fixedPart, 0x64);
                bytes.AddRange(fixedPart);
                bytes.AddRange(BitConverter.GetBytes((ushort)entry.Path.Length));
                bytes.AddRange(Encoding.Unicode.GetBytes(entry.Path));
                bytes.AddRange(new byte[4]);
            }

            return bytes.ToArray();
        }
    }
}
