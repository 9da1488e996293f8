using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using CyveTor.Client.Tracker.Win.EventTracking.Publishers.ApplicationTracking.Handlers.DocumentTracking;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.Helpers;

namespace Plugins.BluebeamRevu
{
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.PerProcess)]
    public class BluebeamRevuRetriever : DocumentRetreiverBase
    {
        private readonly Dictionary<int, DateTime> _documentListLastUpdated =
            new Dictionary<int, DateTime>();

        private readonly Dictionary<int, ReadOnlyDictionary<string, DocumentRecord>> _documentCache =
            new Dictionary<int, ReadOnlyDictionary<string, DocumentRecord>>();

        protected override bool CheckForProcess(ApplicationInfo application)
        {
            return application.ProcessName?.ToLower().Contains("perfmon") ?? false;
        }

        protected override DocumentInfo GetDocumentInfo(ApplicationInfo application)
        {
            if (application.ProcessId == null || !application.ProcessId.HasValue)
            {
                return null;
            }

            try
            {
                var documentName = GetActiveDocumentCaption(application.WindowTitle);

                if (documentName == null)
                {
                    return null;
                }

                RefreshCacheIfNecessary(application.ProcessId.Value);
                var documents = _documentCache
                    .GetValueOrDefault(application.ProcessId.Value);
                var document = documents == null
                    ? null
                    : ((IDictionary<string, DocumentRecord>)documents).GetValueOrDefault(documentName.TrimEnd(':'));
                if (document == null)
                {
                    Logging.Instance().DebugError(
                        "No cache found for document [" + documentName + "]");
                    return null;
                }

                return CreateDocumentInfo(document);
            }
            catch (Exception ex)
            {
                Logging.Instance().DebugCaught(ex);
                return null;
            }
        }

        private string GetActiveDocumentCaption(string callingCaption)
        {
            var caption = callingCaption;
            if (string.IsNullOrWhiteSpace(caption))
            {
                return null;
            }

            var fileName = FindMatch(@"Title (.+?) has child window .+?", ref caption);
            if (fileName != null)
            {
                return fileName;
            }

            fileName = FindMatch(@"^(.+?) - Revu.*", ref caption);
            return fileName;
        }

        private void RefreshCacheIfNecessary(int processId)
        {
            var file = new FileInfo(GetFolderPath(processId));

            if (!file.Exists)
            {
                if (!_documentCache.ContainsKey(processId))
                {
                    Logging.Instance().DebugError(
                        "File [" + file.FullName + "] doesn't exist, probably due to Perfmon scheduled export");
                    _documentCache.Add(processId, ReadOnlyDictionary<string, DocumentRecord>.Empty);
                }

                return;
            }

            if (_documentCache.GetValueOrDefault(processId) != null
                && file.LastWriteTime == _documentListLastUpdated.GetValueOrDefault(processId))
            {
                return;
            }

            _documentCache[processId] = FindDocuments(file)
                .Select(o => new { Key = Path.GetFileName(o.Name), Value = o })
                .GroupBy(o => o.Key)
                .Select(o => o.OrderByDescending(x => x.Value.LastModified).First())
                .ToReadOnlyDictionary(o => o.Key, o => o.Value);

            _documentListLastUpdated[processId] = file.LastWriteTime;
        }

        private DocumentRecord[] FindDocuments(FileInfo file)
        {
            try
            {
                using (var binaryFile = file.OpenRead())
                using (var reader = new BinaryReader(binaryFile, Encoding.ASCII))
                {
                    return RecordReader.ReadRecords(reader);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance().DebugError(
                    "Failed to parse file [" + file.FullName + "], does it have a scheduled export configured?", ex);
                return new DocumentRecord[0];
            }
        }

        private DocumentInfo CreateDocumentInfo(DocumentRecord document)
        {
            var info = new DocumentInfo();
            info.SetName(document.Name);
            info.SetFilePath(Path.Combine(document.Path, document.Name));
            info.SetApplication("Bluebeam Revu");
            return info;
        }

        private static string GetFolderPath(int processId) => Path.Combine(
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                string.Format(@"AppData\Roaming\Bluebeam Software\Revu\20\Revu\PerfMon4\{0}", processId)),
            @"Active\Project.xml");

        private static string FindMatch(string pattern, ref string input)
        {
            Match match;
            try
            {
                match = Regex.Match(input, pattern);
            }
            catch (Exception ex)
            {
                Logging.Instance().DebugCaught(ex);
                return null;
            }

            if (!match.Success && match.Groups.Count < 2)
            {
                return null;
            }

            return match.Groups.OfType<Group>().Skip(1).Select(o => o.Value.Trim()).FirstOrDefault();
        }
    }
}
