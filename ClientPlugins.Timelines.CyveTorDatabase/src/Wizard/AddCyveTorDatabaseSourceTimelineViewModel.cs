/*
 * Drives one wizard page for picking a timeline from a SQL Server Compact database file. The user
 * sets DatabasePath and Password. LoadTimelinesCommand then reads the file's timelines through
 * CyveTorDatabaseReader into Timelines, or clears them and sets Error on failure. Choosing
 * SelectedTimeline refreshes navigation. Moving on calls CanMoveToNextPage, which builds a new
 * client timeline whose source address points back at the file and timeline, and adds it to the
 * wizard state. This is the last page, so no next page follows.
 */
using ClientPlugins.Timelines.CyveTorDatabase.DBQueries;
using Oblatix.CyveTor.Client.Plugins.Legacy;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Localization;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins.Timelines;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ClientPlugins.Timelines.CyveTorDatabase.Wizard
{
    /// <summary>
    /// Adds a timeline of an older database file: the file and its password are given, its timelines read, one picked.
    /// </summary>
    public class AddCyveTorDatabaseSourceTimelineViewModel : WizardModel<TimelineEditorWizardState>
    {
        private readonly CyveTorDatabaseReader _databaseReader;
        private readonly LegacyEntityMapper _legacyEntityMapper;
        private readonly ITimelineFactory _timelineFactory;
        private readonly IPE _ipe;

        private string _databasePath;
        private string _password;
        private Timeline[] _timelines = new Timeline[0];
        private Timeline _selectedTimeline;
        private Exception _error;

        public DelegateCommand LoadTimelinesCommand { get; set; }

        public string DatabasePath
        {
            get { return _databasePath; }
            set
            {
                // An unchanged value raises no PropertyChanged; the same holds for Password and
                // SelectedTimeline.
                if (_databasePath == value) return;
                _databasePath = value;
                OnPropertyChanged("DatabasePath");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public Timeline[] Timelines
        {
            get { return _timelines; }
            set
            {
                // No equality check here, so every assignment notifies, including the empty array
                // set after a failed load.
                _timelines = value;
                OnPropertyChanged("Timelines");
            }
        }

        public Timeline SelectedTimeline
        {
            get { return _selectedTimeline; }
            set
            {
                if (_selectedTimeline == value) return;
                _selectedTimeline = value;
                OnPropertyChanged("SelectedTimeline");
                // Lets the wizard re-check navigation now that a timeline may have been picked or
                // unpicked.
                OnUpdateNavigation();
            }
        }

        public Exception Error
        {
            get { return _error; }
            set
            {
                // Compared by reference, so a new exception notifies even when it matches the old
                // one.
                if (ReferenceEquals(_error, value)) return;
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public AddCyveTorDatabaseSourceTimelineViewModel(CyveTorDatabaseReader databaseReader, LegacyEntityMapper legacyEntityMapper, ITimelineFactory timelineFactory, IPE ipe)
        {
            _databaseReader = databaseReader;
            _legacyEntityMapper = legacyEntityMapper;
            _timelineFactory = timelineFactory;
            _ipe = ipe;
            Name = Translation.Current[CyveTorDatabaseLoaderPlugin.TranslationKeyCyveTorDatabase];
            HelpTopic = WebTopics.HelpAddCyveTorDatabaseTimeline;
            // The command stays enabled whatever the path or password holds; a bad path surfaces
            // through Error.
            LoadTimelinesCommand = new DelegateCommand(LoadTimelines) { CanExecute = true };
        }

        /// <summary>
        /// The timeline is created here, not in GetNextPage; while no timeline is selected this
        /// returns false and changes nothing.
        /// </summary>
        public override Task<bool> CanMoveToNextPage()
        {
            return Task.FromResult(CreateTimeline());
        }

        private void LoadTimelines()
        {
            try
            {
                // OpenConnection checks the schema version and throws on a mismatch, which lands
                // in the catch below; the connection is closed once the timelines are read.
                using (var connection = _databaseReader.OpenConnection(DatabasePath, Password))
                {
                    Timelines = new DbTimelineQuery().Enumerate(connection).Select(_legacyEntityMapper.CreateTimeline).OrderBy(t => t.DisplayOrder).ToArray();
                }
                // Cleared only after a successful load.
                Error = null;
            }
            catch (Exception e)
            {
                Timelines = new Timeline[0];
                Error = e;
            }
        }

        private bool CreateTimeline()
        {
            if (SelectedTimeline == null)
            {
                return false;
            }

            // The new timeline keeps the selected timeline's type name, display name and update
            // interval.
            var timeline = _timelineFactory.Create(Timeline.CurrentSchemaVersion, SelectedTimeline.TypeName);
            timeline.SourceTypeName = CyveTorDatabaseLoaderPlugin.SourceTypeName;
            timeline.DisplayName = SelectedTimeline.DisplayName;
            timeline.UpdateInterval = SelectedTimeline.UpdateInterval;
            // An empty password is stored as null, so Format writes an empty middle part. Example:
            // path d.sdf, no password and timeline 7 give d.sdf;;7.
            timeline.SourceAddress = new CyveTorDatabaseTimelineInfo
            {
                Database = new CyveTorDatabaseInfo(DatabasePath, string.IsNullOrEmpty(Password) ? null : Password),
                TimelineId = SelectedTimeline.TimelineId
            }.Format(_ipe);
            // Each successful call adds one timeline to the shared wizard state.
            State.AddTimeline(timeline);
            return true;
        }

        /// <summary>
        /// Returns null because IsLastPage is true.
        /// </summary>
        public override WizardModel<TimelineEditorWizardState> GetNextPage()
        {
            return null;
        }

        public override bool IsLastPage
        {
            get { return true; }
        }
    }
}
