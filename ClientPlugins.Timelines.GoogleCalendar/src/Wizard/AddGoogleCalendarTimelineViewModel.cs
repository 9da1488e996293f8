/*
 * Drives a one-page wizard that connects a Google Calendar timeline, either creating a new one or
 * editing the timeline already held in the wizard state. For a new timeline the user runs
 * Authorize, which obtains credentials under a per-instance key and then loads the account's
 * calendar list. For an existing timeline the list loads when the view loads, using the timeline's
 * stored key, and its saved selection is pre-checked. CanMoveToNextPage then builds or updates the
 * timeline from the checked calendars and passes it to the wizard state. Failures from any step go
 * through the Error property, which also shows them to the user.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Oblatix.CyveTor.Client.Main.Views;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Localization;
using Oblatix.CyveTor.Shared.Helpers;
using Google.Apis.Auth.OAuth2;
using TimelineEditorWizardState = Oblatix.CyveTor.Client.Views.TimelineEditorWizardState;

namespace ClientPlugins.Timelines.GoogleCalendar.Wizard
{
    public class AddGoogleCalendarTimelineViewModel : WizardModel<TimelineEditorWizardState>
    {
        private readonly ITimelineFactory timelineFactory;
        private readonly GoogleCalendarService googleCalendarService;
        /// <summary>
        /// A fresh GUID for each view model. For a new timeline it keys both the credential request
        /// and the calendar list query, and it is stored as the created timeline's TimelineKey,
        /// which keeps the credentials and the timeline tied together.
        /// </summary>
        private readonly string timelineKey = Guid.NewGuid().ToString();

        public DelegateCommand AuthorizeCommand { get; private set; }

        public AddGoogleCalendarTimelineViewModel(ITimelineFactory timelineFactory,
            GoogleCalendarService googleCalendarService)
        {
            this.timelineFactory = timelineFactory;
            this.googleCalendarService = googleCalendarService;
            Name = Translation.Current["Google Calendar"];
            Title = Translation.Current["Google Calendar"];
            HelpTopic = WebTopics.HelpAddGoogleTimeline;
            AuthorizeCommand = new DelegateCommand(Authorize);
        }

        private string title;

        public string Title
        {
            get => title;
            set
            {
                if (title == value)
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool ConnectionStatusVisible
        {
            get => connectionStatusVisible;
            set
            {
                if (connectionStatusVisible == value)
                    return;
                connectionStatusVisible = value;
                OnPropertyChanged(nameof(ConnectionStatusVisible));
            }
        }


        /// <summary>
        /// Setting a different exception shows it through ViewHelper.ShowError before notifying;
        /// assigning the same instance again is ignored, so it is not shown twice.
        /// </summary>
        public Exception Error
        {
            get => error;
            set
            {
                if (error == value)
                    return;
                error = value;
                ViewHelper.ShowError(WindowHost, error);
                OnPropertyChanged(nameof(Error));
            }
        }

        public GoogleCalendarListItem[] CalendarList
        {
            get => calendarList;
            set
            {
                if (calendarList == value)
                    return;
                calendarList = value;
                OnPropertyChanged(nameof(CalendarList));
            }
        }

        public bool CalendarListVisible
        {
            get => calendarListVisible;
            set
            {
                if (calendarListVisible == value)
                    return;
                calendarListVisible = value;
                OnPropertyChanged(nameof(CalendarListVisible));
            }
        }

        private UserCredential userCredential;
        private bool connectionStatusVisible;
        private Exception error;
        private GoogleCalendarListItem[] calendarList;
        private bool calendarListVisible;

        /// <summary>
        /// True when editing an existing timeline or once credentials were obtained, provided no
        /// error is set; it has no setter, so Authorize raises its change notification itself.
        /// </summary>
        public bool ConnectionSuccessful => (State.EditedTimeline != null || userCredential != null) && Error == null;

        /// <summary>
        /// Non-null only while Authorize awaits the credential request; OnCancel checks it to tell
        /// whether a request is running.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public override async void OnViewLoaded(bool isReloaded)
        {
            base.OnViewLoaded(isReloaded);
            // Editing skips authorization: the title comes from the timeline's display name, its
            // calendars load at once, and the Authorize command is disabled.
            var enabled = State.EditedTimeline == null;
            if (!enabled)
            {
                Title = string.IsNullOrEmpty(State.EditedTimeline.DisplayName)
                    ? Translation.Current["GOOGLE CALENDAR"]
                    : State.EditedTimeline.DisplayName;
                try
                {
                    await RefreshCalendarList();
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }

            AuthorizeCommand.CanExecute = enabled;
        }

        private async void Authorize()
        {
            IsRefreshing = true;
            ShowCancelButton = true;
            // Clears the backing field directly, so the old error is dropped without passing
            // through the setter's ShowError call.
            error = null;

            cancellationTokenSource = new CancellationTokenSource();
            // A cancelled request is swallowed silently; any other failure discards the credential
            // and reports the error.
            try
            {
                await RequestCredentials(cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                userCredential = null;
                Error = ex;
            }
            finally
            {
                ShowCancelButton = false;
                IsRefreshing = false;
                // Dropped here so that a later OnCancel does nothing once the request has ended.
                cancellationTokenSource = null;
            }

            try
            {
                // A failed request nulls the credential, so the calendar list is then not fetched.
                if (userCredential != null)
                    await RefreshCalendarList();
            }
            catch (Exception ex)
            {
                Error = ex;
            }

            OnPropertyChanged(nameof(ConnectionSuccessful));
            ConnectionStatusVisible = true;
        }


        private async Task RefreshCalendarList()
        {
            // Null for a new timeline, which queries with this instance's timelineKey; an edited
            // timeline queries with its own stored key.
            var googleCalendarTimeline = (GoogleCalendarTimeline) State.EditedTimeline;
            GoogleCalendarListItem[] googleCalendarList;
            if (googleCalendarTimeline == null)
            {
                googleCalendarList = await googleCalendarService.GetCalendarList(timelineKey);
                CalendarList = googleCalendarList;
            }
            else
            {
                googleCalendarList = await googleCalendarService.GetCalendarList(googleCalendarTimeline.TimelineKey);
                CalendarList = googleCalendarList;


                // Re-checks the saved selection by Id: saved Ids a and c against listed a, b and c
                // check a and c and leave b unchecked; a null saved list checks nothing.
                var calendarsToShow = googleCalendarTimeline.CalendarsToShow;
                if (calendarsToShow != null)
                    googleCalendarList.Each(r =>
                    {
                        if (calendarsToShow.Contains(r.Id))
                        {
                            r.IsChecked = true;
                        }
                    });
            }

            CalendarListVisible = true;
        }

        private async Task<bool> RequestCredentials(CancellationToken cancellationToken)
        {
            // The credential is kept in the field read by ConnectionSuccessful and
            // CanMoveToNextPage; a null result counts as not authorized.
            userCredential = await googleCalendarService.GetCredentialsAsync(timelineKey, cancellationToken);
            return userCredential != null;
        }

        public override async Task<bool> CanMoveToNextPage()
        {
            // The work is marshalled synchronously onto the UI dispatcher from a background task,
            // so every property change and wizard state update runs on the UI thread while the
            // caller awaits.
            return await Task.Factory.StartNew(() => Application.Current.Dispatcher.Invoke(() =>
            {
                ConnectionStatusVisible = false;
                GoogleCalendarTimeline googleCalendarTimeline;
                if (State.EditedTimeline == null)
                {
                    // A new timeline cannot be created before authorization; this refuses to
                    // advance without setting an error.
                    if (userCredential == null)
                        return false;

                    googleCalendarTimeline = (GoogleCalendarTimeline) timelineFactory.Create(
                        Oblatix.CyveTor.Plugins.Timelines.Timeline.CurrentSchemaVersion,
                        GoogleCalendarTimelineInfo.Type);
                    googleCalendarTimeline.SourceTypeName = GoogleCalendarLoaderPlugin.SourceTypeName;
                    googleCalendarTimeline.TimelineKey = timelineKey;
                    googleCalendarTimeline.SourceAddress = "";
                }
                else
                {
                    googleCalendarTimeline = (GoogleCalendarTimeline) State.EditedTimeline;
                }

                // An empty title falls back to the translated default name; the refresh interval
                // is fixed at ten minutes for both new and edited timelines.
                googleCalendarTimeline.DisplayName = !string.IsNullOrEmpty(Title)
                    ? Title
                    : Translation.Current["Google Calendar"];
                googleCalendarTimeline.UpdateInterval = TimeSpan.FromMinutes(10);
                // A null calendar list counts as empty, so it fails the same way as having nothing
                // checked: the error is shown, the status area becomes visible and the wizard
                // stays on this page.
                var calendarsToShow = (CalendarList ?? new GoogleCalendarListItem[0]).Where(s => s.IsChecked).ToArray();
                if (!calendarsToShow.Any())
                {
                    Error = new ArgumentException("No Google Calendars were selected.");
                    ConnectionStatusVisible = true;
                    return false;
                }

                // Only the Ids are stored; RefreshCalendarList matches against them when the
                // timeline is edited later.
                googleCalendarTimeline.CalendarsToShow = calendarsToShow.Select(t => t.Id).ToArray();

                if (State.EditedTimeline == null)
                    State.AddTimeline(googleCalendarTimeline);
                else
                    State.UpdateTimeline(googleCalendarTimeline);

                return true;
            }));
        }

        /// <summary>
        /// This is the wizard's only page: there is no next page, and IsLastPage reports true.
        /// </summary>
        public override WizardModel<TimelineEditorWizardState> GetNextPage()
        {
            return null;
        }
        

        public override bool IsLastPage => true;

        protected override void OnCancel()
        {
            // Acts only while a credential request is running: it cancels the request and asks the
            // host to close with Cancel; otherwise nothing happens.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                OnCloseRequested(MessageButtons.Cancel);
            }
        }
    }
}
