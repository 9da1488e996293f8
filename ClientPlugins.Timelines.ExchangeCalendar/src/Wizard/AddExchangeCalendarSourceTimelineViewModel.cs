/*
 * Drives the single wizard page that adds or edits an Office 365 calendar timeline. Construction
 * fills defaults and, when a serialized token cache already exists, starts a connection test.
 * OnViewLoaded copies an edited timeline's title, interval and stored token into the page and
 * shared credentials. TestConnection refreshes the token silently, fetches today's items and sets
 * IsAuthSuccess, which gates finishing. CheckCanMoveToNextPage runs on the UI dispatcher,
 * normalizes the interval and writes the credentials into a new or existing timeline before
 * passing it to the wizard state.
 */
using System;
using System.Linq;
using Oblatix.CyveTor.Client.Main.Views;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Localization;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Helpers;
using Oblatix.CyveTor.Shared.Logging;
using System.Threading.Tasks;
using System.Windows;

namespace ClientPlugins.Timelines.ExchangeCalendar.Wizard
{
    public class AddExchangeCalendarSourceTimelineViewModel : WizardModel<TimelineEditorWizardState>
    {
        private readonly ITimelineFactory _timelineFactory;
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly Office365Authentication _office365Authentication;
        private readonly Office365CalendarService _office365CalendarService;
        /// <summary>
        /// Shared credential store: loaded from an edited timeline, and its token values are copied
        /// into the timeline on finish.
        /// </summary>
        private readonly Office365Credentials _credentials;
        private readonly IPE _passwordProtector;
        private readonly GlobalAppSettings _globalAppSettings;

        public DelegateCommand TestConnectionCommand { get; set; }

        /// <summary>
        /// Seconds between updates, kept as text for the input box; int.Parse runs only after
        /// CheckCanMoveToNextPage has reset unparsable text to "10".
        /// </summary>
        private string _updateInterval;
        public string UpdateInterval
        {
            get { return _updateInterval; }
            set
            {
                if (_updateInterval == value) return;
                _updateInterval = value;
                OnPropertyChanged("UpdateInterval");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private bool _connectionStatusVisible;
        public bool ConnectionStatusVisible
        {
            get { return _connectionStatusVisible; }
            set
            {
                if (_connectionStatusVisible == value) return;
                _connectionStatusVisible = value;
                OnPropertyChanged("ConnectionStatusVisible");
            }
        }

        /// <summary>
        /// Set only by TestConnection; while false the wizard refuses to finish.
        /// </summary>
        private bool _isAuthSuccess;
        public bool IsAuthSuccess
        {
            get { return _isAuthSuccess; }
            set
            {
                if (_isAuthSuccess == value) return;
                _isAuthSuccess = value;
                OnPropertyChanged("IsAuthSuccess");
            }
        }        

        /// <summary>
        /// Last failure from TestConnection, cleared when each test starts.
        /// </summary>
        private Exception _error;
        public Exception Error
        {
            get { return _error; }
            set
            {
                if (_error == value) return;
                _error = value;
                OnPropertyChanged("Error");
            }      
        }

        public AddExchangeCalendarSourceTimelineViewModel(ITimelineFactory timelineFactory,
                                                          ITimelineEntityFactory timelineEntityFactory,
                                                          Office365Credentials credentials,
                                                          Office365Authentication authentication,
                                                          Office365CalendarService office365CalenderService,
                                                          IPE passwordProtector, GlobalAppSettings globalAppSettings)
        {
            _timelineFactory = timelineFactory;
            _timelineEntityFactory = timelineEntityFactory;
            _credentials = credentials;
            _office365Authentication = authentication;
            _office365CalendarService = office365CalenderService;
            _passwordProtector = passwordProtector;
            _globalAppSettings = globalAppSettings;
            Name = Translation.Current["Office365"];
            Title = Translation.Current["Office365"];
            UpdateInterval = "10";
            HelpTopic = WebTopics.HelpAddExchangeTimeline;

            IsAuthSuccess = false;

            TestConnectionCommand = new DelegateCommand(TestConnection) { CanExecute = true };

            // With a token cache present the test starts at once but is not awaited, so
            // IsAuthSuccess may still be false when the page first shows.
            if (_credentials.SerializedTokenCache != null)
            {
                TestConnection();
            }
        }


        public override void OnViewLoaded(bool isReloaded)
        {
            base.OnViewLoaded(isReloaded);

            if (State.EditedTimeline != null)
            {
                Title = String.IsNullOrEmpty(State.EditedTimeline.DisplayName)
                    ? Translation.Current["Office365_2"]
                    : State.EditedTimeline.DisplayName;
                // TotalSeconds is a double, so 600 seconds gives "600"; a fractional value such as
                // 600.5 fails int.TryParse later and resets to "10".
                UpdateInterval = State.EditedTimeline.UpdateInterval.TotalSeconds.ToString();

                // The edited timeline must be an ExchangeCalendarTimeline or this cast throws.
                var timeline = (ExchangeCalendarTimeline)State.EditedTimeline;

                // Only a timeline with a saved token overwrites the shared credentials; otherwise
                // their current values stay in effect.
                if (timeline.AccessToken != null)
                {
                    _credentials.SetGlobalCredentialsFromTimelineOptions(timeline);
                }


            }
        }


        private async void TestConnection()
        {
            Error = null;
            ConnectionStatusVisible = false;

            try
            {
                // Refreshing first means the calendar call uses a current token; a throw from
                // either step lands in the catch.
                await _office365Authentication.RefreshTokenSilentlyAsync().ConfigureAwait(false);

                // Midnight to midnight of today, only to prove the token works; the items are
                // discarded.
                await _office365CalendarService.GetCalendarItems(Clock.Now().Date, Clock.Now().Date);

                IsAuthSuccess = true;
            }
            catch (Exception exception)
            {
                // The failure is shown in the status area and logged, and nothing escapes this
                // async void method.
                Error = exception;
                ConnectionStatusVisible = true;
                IsAuthSuccess = false;
                ApplicationLog.WriteError(exception);
            }
        }

 
        #region Wizard

        public override Task<bool> CanMoveToNextPage()
        {
            // CheckCanMoveToNextPage touches bound properties and wizard state, so it runs on the
            // UI dispatcher, wrapped in Task.Run to return a Task.
            return Task.Run(() => Application.Current.Dispatcher.Invoke(CheckCanMoveToNextPage));
        }

        /// <summary>
        /// New timelines get the default colour RGB 127,170,213; edited ones keep their stored
        /// colour.
        /// </summary>
        private int SelectedColorInARGB
        {
            get
            {
                return State.EditedTimeline != null
                           ? ((ExchangeCalendarTimeline)State.EditedTimeline).Color
                           : ColorHelper.RgbValuesToColor(127, 170, 213);
            }
        }

        /// <summary>
        /// This is the only and last page, so there is no next page.
        /// </summary>
        public override WizardModel<TimelineEditorWizardState> GetNextPage()
        {
            return null;
        }

        public override bool IsLastPage
        {
            get { return true; }
        }

        private bool CheckCanMoveToNextPage()
        {
            // Blank, non-integer or overflowing text such as "abc" or "1.5" becomes "10", so
            // int.Parse below cannot fail.
            if (string.IsNullOrEmpty(UpdateInterval))
            {
                UpdateInterval = "10";
            }
            else
            {
                var isInt = int.TryParse(UpdateInterval, out _);

                if (!isInt)
                    UpdateInterval = "10";
            }


            // Returns before any timeline is created or changed, showing the status so the user
            // can test again.
            if (IsAuthSuccess == false)
            {
                ConnectionStatusVisible = true;
                return false;
            }

            ExchangeCalendarTimeline timeline;
            if (State.EditedTimeline == null)
            {
                // New timelines come from the factory with the current schema version and this
                // plug-in's type names, and an empty source address.
                timeline = (ExchangeCalendarTimeline)_timelineFactory.Create(Oblatix.CyveTor.Plugins.Timelines.Timeline.CurrentSchemaVersion, ExchangeCalendarLoaderPluginConstants.TimelineTypeName);
                timeline.SourceTypeName = ExchangeCalendarLoaderPluginConstants.SourceTypeName;
                timeline.SourceAddress = "";
            }
            else
            {
                timeline = (ExchangeCalendarTimeline)State.EditedTimeline;
            }

            timeline.DisplayName = !string.IsNullOrEmpty(Title) ? Title : Translation.Current["Office365"];
            timeline.UpdateInterval = TimeSpan.FromSeconds(int.Parse(UpdateInterval));
            timeline.Color = SelectedColorInARGB;
            timeline.AccessToken = _credentials.AccessToken;
            // The "o" format writes round-trip ISO 8601 text that keeps the kind and full
            // precision.
            timeline.ValidUntilUtc = _credentials.ValidUntil.ToString("o");
            // Each cache byte widens to one int, so bytes 0x01 0xFF become 1, 255.
            timeline.SerializedTokenCache = _credentials.SerializedTokenCache.Select(b => (int)b).ToArray();
            timeline.SerializedTokenCacheFormat = _credentials.SerializedTokenCacheFormat;

            // EditedTimeline still tells new from existing here, choosing between adding and
            // updating.
            if (State.EditedTimeline == null)
            {
                State.AddTimeline(timeline);
            }
            else
            {
                State.UpdateTimeline(timeline);
            }

            return true;            
        }

        #endregion

    }
}
