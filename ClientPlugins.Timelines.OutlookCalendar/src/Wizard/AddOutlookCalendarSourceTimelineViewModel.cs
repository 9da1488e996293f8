/*
 * Wizard page view model that lets the user choose Outlook calendar folders, a title, an update
 * interval in seconds and whether categories are used, and turns those choices into an
 * OutlookCalendarTimeline. OnViewLoaded lists every calendar folder the importer finds and, when
 * an existing timeline is being edited, restores its settings from the shared wizard State.
 * CanMoveToNextPage runs on the UI dispatcher, resets a bad interval and calls ConnectToServer.
 * ConnectToServer fills the timeline, runs a trial import of today's events, and then either adds
 * the timeline to State or updates it there. There is no page after this one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Client;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Localization;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;

namespace ClientPlugins.Timelines.OutlookCalendar.Wizard {
    public class AddOutlookCalendarSourceTimelineViewModel : WizardModel<TimelineEditorWizardState> {
        private readonly ITimelineFactory timelineFactory;
        private readonly ITimelineEntityFactory entityFactory;
        /// <summary>
        /// Kept as text because the view edits it directly; it is parsed to whole seconds only in
        /// ConnectToServer.
        /// </summary>
        private string updateInterval;
        private string title;
        private List<OutlookCalendarModelItem> outlookCalendars;
        private readonly GlobalAppSettings globalAppSettings;

        public string UpdateInterval {
            set {
                if (value != updateInterval) {
                    updateInterval = value;
                    OnPropertyChanged(nameof(UpdateInterval));
                }
            }
            get { return updateInterval; }
        }

        public string Title {
            set {
                if (value != title) {
                    title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
            get {
                return title;
            }
        }

        public List<OutlookCalendarModelItem> OutlookCalendars {
            set {
                // List does not override Equals, so this compares references: the same list
                // instance raises nothing, while a new list with equal contents still raises a
                // change.
                if (Equals(value, outlookCalendars)) {
                    return;
                }

                outlookCalendars = value;
                OnPropertyChanged(nameof(OutlookCalendars));
            }
            get { return outlookCalendars; }
        }

        private bool connectionStatusVisible;
        public bool ConnectionStatusVisible
        {
            set
            {
                if (connectionStatusVisible == value)
                {
                    return;
                }

                connectionStatusVisible = value;
                OnPropertyChanged(nameof(ConnectionStatusVisible));
            }
            get { return connectionStatusVisible; }
        }

        private Exception error;
        public Exception Error {
            set {
                if (error == value)
                {
                    return;
                }

                error = value;
                OnPropertyChanged(nameof(Error));
            }
            get { return error; }
        }

        /// <summary>
        /// Computed with no backing field, so nothing raises a change for it on its own;
        /// OnViewLoaded raises it by hand after the list is filled.
        /// </summary>
        public bool MultipleCalendars
        {
            get
            {
                if(OutlookCalendars == null)
                {
                    return false;
                }
                return OutlookCalendars.Count > 1;
            }
        }

        private bool useCategories;
        public bool UseCategories
        {
            set
            {
                if (useCategories == value)
                {
                    return;
                }

                useCategories = value;
                OnPropertyChanged(nameof(UseCategories));
            }
            get { return useCategories; }
        }

        public AddOutlookCalendarSourceTimelineViewModel(ITimelineFactory timelineFactory, ITimelineEntityFactory timelineEntityFactory, GlobalAppSettings globalAppSettings) {
            this.timelineFactory = timelineFactory;
            this.entityFactory = timelineEntityFactory;
            this.globalAppSettings = globalAppSettings;

            Name = Translation.Current["Plugins.OutlookCalendar.Outlook_calendar"];
            Title = Translation.Current["Plugins.OutlookCalendar.Outlook_calendar"];
            // Default interval is 60 seconds, the same fallback used in CanMoveToNextPage and
            // ConnectToServer.
            UpdateInterval = "60";
            HelpTopic = WebTopics.HelpAddOutlookTimeline;
            UseCategories = true;
        }

        public override void OnViewLoaded(bool isReloaded) {
            base.OnViewLoaded(isReloaded);
            
            // A fresh list of fresh items is built on every load, so check marks from an earlier
            // load are not carried over.
            var outlookCalendarFolders = OutlookCalendarImporter.GetAllCalendarFolders().Select(f => new OutlookCalendarModelItem{OutlookCalendarFolder = f}).ToList();
            OutlookCalendars = outlookCalendarFolders;

            // With exactly one folder it is checked for the user; with none, nothing is checked
            // and ConnectToServer later fails.
            if (OutlookCalendars.Count() == 1) {
                OutlookCalendars[0].IsChecked = true;
            }

            if (State.EditedTimeline != null) {
                Title = string.IsNullOrEmpty(State.EditedTimeline.DisplayName) ? Translation.Current["Plugins.OutlookCalendar.Outlook_calendar"] : State.EditedTimeline.DisplayName;
                // Shown as total seconds, so a 2-minute interval becomes "120"; a fractional value
                // such as "90.5" fails the integer check later and is reset to "60".
                UpdateInterval = State.EditedTimeline.UpdateInterval.TotalSeconds.ToString();

                // Checks each folder whose Id matches a calendar already stored on the edited
                // timeline; the cast assumes that timeline is an OutlookCalendarTimeline.
                outlookCalendars.Where(c => ((OutlookCalendarTimeline)State.EditedTimeline).OutlookCalendars.Any(x => x.OutlookCalendarId == c.OutlookCalendarFolder.Id)).Each(c => c.IsChecked = true);

                UseCategories = ((OutlookCalendarTimeline)State.EditedTimeline).UseCategories;
            }
                        
            OnPropertyChanged(nameof(MultipleCalendars));
        }

        public override Task<bool> CanMoveToNextPage() {
            // The whole check runs synchronously on the UI thread through the dispatcher; the pool
            // task only waits for it.
            return Task.Run(() => Application.Current.Dispatcher.Invoke(() => {
                // Empty or non-integer text, such as "abc" or a number too large for int, becomes
                // "60", so int.Parse in ConnectToServer gets parseable text.
                if (string.IsNullOrEmpty(UpdateInterval) || !int.TryParse(UpdateInterval, out _)) {
                    UpdateInterval = "60";
                }

                // A false result can mean no calendar was checked, which leaves Error unset, or an
                // exception, which sets Error.
                if (!ConnectToServer()) {
                    ConnectionStatusVisible = true;
                    return false;
                }

                return true;
            }));
        }

        /// <summary>
        /// Keeps the stored color for a calendar that is already on the edited timeline; new
        /// calendars get the system dark control color. Duplicate ids throw from SingleOrDefault,
        /// and ConnectToServer catches that.
        /// </summary>
        private int GetOutlookCalendarColor(string outlookCalendarId) {
            if(State.EditedTimeline != null) {
                var existingOutlookCalendar = ((OutlookCalendarTimeline)State.EditedTimeline).OutlookCalendars.SingleOrDefault(c => c.OutlookCalendarId == outlookCalendarId);
                if (existingOutlookCalendar != null) {
                    return existingOutlookCalendar.Color;
                }
            }

            return ColorHelper.RgbValuesToColor(SystemColors.ControlDarkDarkColor.R, SystemColors.ControlDarkDarkColor.G, SystemColors.ControlDarkDarkColor.B);
        }

        private bool ConnectToServer() {
            try {
                // This local shadows the field; it holds only the checked folders, turned into
                // timeline calendars.
                var outlookCalendars = OutlookCalendars.Where(c => c.IsChecked).Select(f => new OutlookCalendar { Name = f.OutlookCalendarFolder.Name, OutlookCalendarId = f.OutlookCalendarFolder.Id, Color = GetOutlookCalendarColor(f.OutlookCalendarFolder.Id) }).ToList();
                var count = outlookCalendars.Count();
                if (count == 0) {
                    return false;
                }

                OutlookCalendarTimeline outlookCalendarTimeline;
                if (State.EditedTimeline == null) {
                    outlookCalendarTimeline = (OutlookCalendarTimeline) timelineFactory.Create(OutlookCalendarTimeline.TimelineTypeName, OutlookCalendarTimeline.TimelineTypeName);
                    outlookCalendarTimeline.SourceTypeName = OutlookCalendarTimeline.TimelineTypeName;
                }
                else {
                    // The edited timeline is changed in place, so the values set below stay on it
                    // even if the trial import then throws.
                    outlookCalendarTimeline = (OutlookCalendarTimeline) State.EditedTimeline;
                }
                outlookCalendarTimeline.DisplayName = !string.IsNullOrEmpty(Title) ? Title : Translation.Current["Plugins.OutlookCalendar.Outlook_calendar"];
                outlookCalendarTimeline.UpdateInterval = TimeSpan.FromSeconds(string.IsNullOrEmpty(UpdateInterval) ? 60 : int.Parse(UpdateInterval));
                outlookCalendarTimeline.OutlookCalendars = outlookCalendars;
                outlookCalendarTimeline.SourceAddress = "";
                outlookCalendarTimeline.UseCategories = UseCategories;

                // Trial import from today's date to tomorrow's date, shifted by the configured day
                // start. Nothing it returns is kept here; an exception from it is caught below and
                // stops the page.
                OutlookCalendarImporter.GetEvents(outlookCalendars, UseCategories, () => entityFactory.Create<Group>(outlookCalendarTimeline), () => entityFactory.Create<Activity>(outlookCalendarTimeline), Clock.Now().Date, Clock.Now().AddDays(1).Date, globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan());

                // A new timeline is added to the wizard state only after the trial import has
                // succeeded.
                if (State.EditedTimeline == null) {
                    State.AddTimeline(outlookCalendarTimeline);
                }
                else {
                    State.UpdateTimeline(outlookCalendarTimeline);
                }

                return true;
            }
            catch (Exception ex) {
                // Stored for the view to show; the method then returns false below.
                Error = ex;
            }

            return false;
        }

        /// <summary>
        /// No next page: this is the final page, matching IsLastPage.
        /// </summary>
        public override WizardModel<TimelineEditorWizardState> GetNextPage() {
            return null;
        }

        public override bool IsLastPage => true;
    }
}
