using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Oblatix.CyveTor.Shared;
using JumpList;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.CustomTitle
{
    [DocumentRetreiver(DocumentCacheOption = DocumentCacheOption.Cache, CallOrder = 11)]
    public class CustomTitleRetreiver : IDocumentRetreiver, IDisposable
    {
        private readonly string commonRulesDir;
        private readonly string localRulesDir;
        private readonly JumpListRecentFileRetriever jumpListRecentFileRetriever;
        private readonly RecentFileCache recentFileCache;
        private readonly object thisLock = new object();
        private CustomTitleFileWatcher fileWatcher;
        private string commonRulesFilePath;
        private string localRulesFilePath;
        private RuleEntry[] rulesCache;

        private string CommonRulesFilePath
        {
            get
            {
                if (this.commonRulesFilePath == null)
                {
                    this.commonRulesFilePath = this.GetCommonRulesFilePath();
                    this.Start();
                }

                return this.commonRulesFilePath;
            }
        }

        private string LocalRulesFilePath
        {
            get
            {
                if (this.localRulesFilePath == null) // 這裡判斷 null, 就只有第一次執行時會執行到
                    this.localRulesFilePath = this.GetLocalRulesFilePath();

                return this.localRulesFilePath;
            }
        }

        private RuleEntry[] rules
        {
            get
            {
                if (this.rulesCache == null)
                {
                    this.rulesCache = GetRules(this.CommonRulesFilePath)
                        .Union(GetRules(this.LocalRulesFilePath))
                        .ToArray();
                }

                return this.rulesCache;
            }
        }

        public string GetCommonRulesFilePath()
        {
            return Path.Combine(this.commonRulesDir, "CustomTitleRules_ZZZ_cus_title_csv.csv");
        }

        public string GetLocalRulesFilePath()
        {
            return Path.Combine(this.localRulesDir, "CustomTitleRules_ZZZ_cus_title_csv.csv");
        }

        public CustomTitleRetreiver(string commonRulesDir, string localRulesDir, JumpListRecentFileRetriever jumpListRecentFileRetriever)
        {
            this.commonRulesDir = commonRulesDir;
            this.localRulesDir = localRulesDir;
            this.jumpListRecentFileRetriever = jumpListRecentFileRetriever;
            this.recentFileCache = new RecentFileCache();
        }

        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            lock (this.thisLock)
            {
                if (this.rules == null)
                    return null;

                // 檢查快取
                var cachedDoc = this.recentFileCache.TryGet(application);
                if (cachedDoc != null)
                    return cachedDoc;

                // 取得最新的命中規則
                foreach (var rule in this.rules.Where(v => string.Compare(v.ProcessName, application.ProcessName, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    string title = "";
                    string folderName = "";
                    if (rule.TitleReplacement != null)
                    {
                        if (!this.TryReplace(application.Title, rule.TitlePattern, rule.TitleReplacement, out title))
                            continue;
                    }
                    else
                    {
                        var match = Regex.Match(application.Title, rule.TitlePattern);
                        if (match.Success && match.Groups.Count >= 2)
                        {
                            for (int i = 1; i < match.Groups.Count; i++)
                            {
                                title = match.Groups[i].Value.Trim(); // 去除頭尾空白
                                if (!string.IsNullOrEmpty(title))
                                    break;
                            }
                        }
                    }

                    if (rule.FolderPattern != null)
                    {
                        if (rule.FolderReplacement != null)
                        {
                            if (!this.TryReplace(application.Title, rule.FolderPattern, rule.FolderReplacement, out folderName))
                                continue;
                        }
                        else
                        {
                            var match = Regex.Match(application.Title, rule.FolderPattern);
                            if (match.Success && match.Groups.Count >= 2)
                            {
                                for (int i = 1; i < match.Groups.Count; i++)
                                {
                                    folderName = match.Groups[i].Value.Trim(); // 去除頭尾空白
                                    if (!string.IsNullOrEmpty(folderName))
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        folderName = title;
                    }

                    if (string.IsNullOrEmpty(title))
                        continue;

                    if (this.jumpListRecentFileRetriever != null)
                    {
                        var (recentFile, hasJumpLists) = this.jumpListRecentFileRetriever.TryGetRecentFilePath(title, application.ProcessName);
                        var doc = new DocumentInfo { Title = title, Path = recentFile ?? folderName, PathKind = PathKind.File };

                        if (hasJumpLists && (recentFile != null || this.recentFileCache.ShouldEvenCacheDocWithNoPath))
                            this.recentFileCache.Set(application, doc);

                        return doc;
                    }
                    else
                    {
                        var doc = new DocumentInfo { Title = title, Path = folderName, PathKind = PathKind.File };
                        this.recentFileCache.Set(application, doc);
                        return doc;
                    }
                }
            }

            return null;
        }

        private bool TryReplace(string input, string pattern, string replacement, out string output)
        {
            int replaceCounter = 0;
            MatchEvaluator FuncReplacement = (Match match) =>
            {
                replaceCounter++;
                return match.Result(replacement);
            };

            output = Regex.Replace(input, pattern, FuncReplacement);
            return replaceCounter > 0;
        }

        public void Dispose()
        {
            lock (this.thisLock)
            {
                this.Stop();
            }
        }

        private void Start()
        {
            try
            {
                this.Stop();
                this.fileWatcher = new CustomTitleFileWatcher(this.CommonRulesFilePath);
                this.fileWatcher.Changed += this.fileWatcherOnChanged;
                this.fileWatcher.Start();
            }
            catch (Exception ex)
            {
                Oblatix.CyveTor.Shared.Trace.Log(ex);
            }
        }

        private void Stop()
        {
            var fileWatcher = this.fileWatcher;
            if (fileWatcher != null)
                fileWatcher.Stop();
            if (this.fileWatcher != null)
                this.fileWatcher.Changed -= this.fileWatcherOnChanged;
            this.fileWatcher = null;
        }

        private void fileWatcherOnChanged(object sender, EventArgs eventArgs)
        {
            lock (this.thisLock)
                this.rulesCache = null;
        }

        private static RuleEntry[] GetRules(string filePath)
        {
            try
            {
                // 讀取 process name or title status and rename or untitled
                string text = "";
                if (File.Exists(filePath))
                    text = File.ReadAllText(filePath);

                return text
                    .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(x => !x.StartsWith("#") && x.IndexOfAny(new[] { ',' }) > 0) // 有指定 csv 分隔符, 才會算是有寫入 _Array.
                    .Select(x =>
                    {
                        var values = x.Split(new[] { "," }, StringSplitOptions.None);

                        return new RuleEntry
                        {
                            ProcessName = values[0].Trim(),
                            TitlePattern = values[1].Trim(),
                            TitleReplacement = GetNonEmptyPart(values, 2),
                            FolderPattern = GetNonEmptyPart(values, 3),
                            FolderReplacement = GetNonEmptyPart(values, 4),
                        };
                    })
                    .ToArray();
            }
            catch (Exception ex)
            {
                Oblatix.CyveTor.Shared.Trace.Log(ex);
            }

            return new RuleEntry[] { };
        }

        internal static string GetNonEmptyPart(string[] parts, int index)
        {
            if (parts.Length <= index)
                return null;

            string input = parts[index];
            string part;
            if (input == null)
                part = null;
            else
                part = input.Trim();

            if (part != null && !string.IsNullOrEmpty(part))
                return part;

            return null;
        }

        private class RuleEntry
        {
            // 就是 process name
            public string ProcessName { get; set; }

            public string TitlePattern { get; set; }

            public string TitleReplacement { get; set; }

            // foller pattern
            public string FolderPattern { get; set; }

            // only for replace folderPatternParser use, patternParser == null 時不作用
            public string FolderReplacement { get; set; }
        }
    }
}
