// Stand-in for the Outlook application reached through COM ("Outlook.Application"; not on this machine). It runs
// when $CYVETOR_STANDINS/Outlook.Application.json exists; that file is its MAPI namespace: the categories and the
// folder tree, with the appointments of each calendar folder.
using System.Runtime.InteropServices;

namespace DesktopPrograms.Outlook
{
    [ProgId("Outlook.Application")]
    public class OutlookApplication : StandInProgram
    {
        private readonly OutlookNamespace _session;

        public OutlookApplication()
        {
            _session = Load<OutlookNamespace>("Outlook.Application");
        }

        public OutlookNamespace Session
        {
            get { return _session; }
        }

        public OutlookNamespace GetNamespace(string type)
        {
            if (type != "MAPI")
            {
                throw new COMException($"There is no namespace '{type}'.");
            }

            return _session;
        }
    }
}
