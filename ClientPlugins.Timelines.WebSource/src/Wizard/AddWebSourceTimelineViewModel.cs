/*
 * Backs the single wizard page that adds or edits a web timeline. The form fields are bindable
 * properties that notify only on a real change. OnViewLoaded fills them from the timeline being
 * edited, TestConnection fetches today's data from the entered address to show a status, and
 * CanMoveToNextPage fixes the interval, tests the connection again and writes the timeline into
 * the wizard state. The URL and the credential choice round-trip through
 * WebSourceTimelineSourceAddress, where a null Username means current-user credentials.
 */
using Oblatix.CyveTor.Client.Main.Views;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Localization;
using Oblatix.CyveTor.Plugins.Timelines;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ClientPlugins.Timelines.WebSource.Wizard
{
    public class AddWebSourceTimelineViewModel : WizardModel<TimelineEditorWizardState>
    {
        private readonly ITimelineFactory _timelineFactory;
        private readonly WebSourceTimelineSourceAddressSerializer _addressSerializer;

        private string _url;
        private bool _isCurrentUser;
        private bool _isThisUser;
        private string _username;
        private string _password;
        private string _title;
        /// <summary>
        /// Seconds kept as text, so the form can hold non-numeric input until CanMoveToNextPage
        /// checks it.
        /// </summary>
        private string _updateInterval;
        private bool _connectionSuccessful;
        /// <summary>
        /// Whether the success or failure indicator is shown; it is hidden again whenever the URL
        /// changes, so an earlier result is not shown for a new address.
        /// </summary>
        private bool _connectionStatusVisible;
        private Exception _error;

        public DelegateCommand TestConnectionCommand { get; set; }

        public string Url
        {
            get { return _url; }
            set
            {
                if (_url == value) return;
                _url = value;
                OnPropertyChanged("Url");
                // Besides notifying, a URL change refreshes navigation and hides the last
                // connection status.
                OnUpdateNavigation();
                OnUrlChanged();
            }
        }

        public bool IsCurrentUser
        {
            get { return _isCurrentUser; }
            set
            {
                if (_isCurrentUser == value) return;
                _isCurrentUser = value;
                OnPropertyChanged("IsCurrentUser");
            }
        }

        public bool IsThisUser
        {
            get { return _isThisUser; }
            set
            {
                if (_isThisUser == value) return;
                _isThisUser = value;
                OnPropertyChanged("IsThisUser");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                if (_username == value) return;
                _username = value;
                OnPropertyChanged("Username");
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

        public bool ConnectionSuccessful
        {
            get { return _connectionSuccessful; }
            set
            {
                if (_connectionSuccessful == value) return;
                _connectionSuccessful = value;
                OnPropertyChanged("ConnectionSuccessful");
            }
        }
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
        public Exception Error
        {
            get { return _error; }
            set
            {
                // Compared by reference, so setting the same exception object again raises no
                // notification.
                if (ReferenceEquals(_error, value)) return;
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public AddWebSourceTimelineViewModel(ITimelineFactory timelineFactory, WebSourceTimelineSourceAddressSerializer addressSerializer)
        {
            _timelineFactory = timelineFactory;
            _addressSerializer = addressSerializer;
            Name = Translation.Current["CyveTor.Plugin.CustomWebSource.Name"];
            // Default refresh interval of 60 seconds, the same value CanMoveToNextPage falls back
            // to.
            UpdateInterval = "60";
            TestConnectionCommand = new DelegateCommand(TestConnection) { CanExecute = true };
            HelpTopic = WebTopics.HelpAddCustomWebTimeline;
        }

        public override void OnViewLoaded(bool isReloaded)
        {
            base.OnViewLoaded(isReloaded);
            if (State.EditedTimeline != null)
            {
                // An edited timeline without a display name shows the plugin's default name as its
                // title.
                Title = string.IsNullOrEmpty(State.EditedTimeline.DisplayName) ? Translation.Current["CyveTor.Plugin.CustomWebSource.Name"] : State.EditedTimeline.DisplayName;
                // TotalSeconds can be fractional: 90.5 seconds gives "90.5", which int.TryParse
                // rejects, so CanMoveToNextPage resets it to "60".
                UpdateInterval = State.EditedTimeline.UpdateInterval.TotalSeconds.ToString();

                var webSourceTimelineSourceAddress = _addressSerializer.Deserialize(State.EditedTimeline.SourceAddress);
                Url = webSourceTimelineSourceAddress.Url;

                // A null Username is how CreateSourceAddressFromForm stores the current-user
                // choice, so it is read back as that choice; any other value, even an empty one,
                // selects explicit credentials.
                if (webSourceTimelineSourceAddress.Username == null)
                {
                    IsCurrentUser = true;
                    Username = null;
                    Password = null;
                }
                else
                {
                    IsThisUser = true;
                    Username = webSourceTimelineSourceAddress.Username;
                    Password = webSourceTimelineSourceAddress.Password;
                }
            }
            else
            {
                // A new timeline starts with current-user credentials.
                IsCurrentUser = true;
            }
        }

        public override Task<bool> CanMoveToNextPage()
        {
            // The checks run through the UI dispatcher from a pool thread, so the bound properties
            // are changed on the UI thread while the caller still gets an awaitable task.
            return Task.Run(() => Application.Current.Dispatcher.Invoke((() =>
                    {
                        int updateTime;
                        // Empty or non-integer input is replaced by "60" before CreateTimeline
                        // calls int.Parse, so that parse never sees non-numeric text; a value
                        // outside the int range also fails TryParse and is replaced.
                        if (string.IsNullOrEmpty(UpdateInterval) || !int.TryParse(UpdateInterval, out updateTime))
                        {
                            UpdateInterval = "60";
                        }
                        // On success the timeline is already added to or updated in State;
                        // otherwise the page shows a failed connection status and stays where it
                        // is.
                        if (!string.IsNullOrEmpty(Url) && CreateTimeline()) return true;
                        ConnectionSuccessful = false;
                        ConnectionStatusVisible = true;
                        return false;
                    })));
        }

        private void OnUrlChanged()
        {
            if (ConnectionStatusVisible) ConnectionStatusVisible = false;
        }

        private void TestConnection()
        {
            // Shows the outcome without saving anything; a failure also stores the exception in
            // Error.
            ConnectionSuccessful = ConnectToServer();
            ConnectionStatusVisible = true;
        }

        private bool CreateTimeline()
        {
            // Nothing is saved unless a fresh test request to the entered address succeeds.
            if (!string.IsNullOrEmpty(Url) && ConnectToServer())
            {
                Timeline timeline;
                // A new timeline is created and tagged with the web source type the plugin
                // registered its loader and fetcher under; an edited timeline is changed in place.
                if (State.EditedTimeline == null)
                {
                    timeline = _timelineFactory.Create("CyveTor/Generic/Group", "CyveTor/Generic/Group");
                    timeline.SourceTypeName = WebSourcePlugin.SourceTypeName;
                }
                else
                {
                    timeline = State.EditedTimeline;
                }
                timeline.DisplayName = !string.IsNullOrEmpty(Title) ? Title : Translation.Current["CyveTor.Plugin.CustomWebSource.Name"];
                timeline.SourceAddress = _addressSerializer.Serialize(CreateSourceAddressFromForm());
                // Stored as seconds, so "60" becomes one minute.
                timeline.UpdateInterval = TimeSpan.FromSeconds(int.Parse(UpdateInterval));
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
            return false;
        }

        private WebSourceTimelineSourceAddress CreateSourceAddressFromForm()
        {
            // Current-user mode drops any typed username and password and leaves both null.
            return new WebSourceTimelineSourceAddress
                       {
                           Url = Url,
                           Username = IsCurrentUser ? null : Username,
                           Password = IsCurrentUser ? null : Password
                       };
        }

        private bool ConnectToServer()
        {
            try
            {
                // Blocks until a request covering today, from midnight to the next midnight,
                // completes; Wait wraps any failure in an AggregateException, which is what Error
                // receives.
                HttpHelper.GetTimelineAsync(CreateSourceAddressFromForm(), DateTime.Today, DateTime.Today.AddDays(1)).Wait();
                return true;
            }
            catch (Exception e)
            {
                Error = e;
            }
            return false;
        }

        /// <summary>
        /// This is the only page: there is no next page, and IsLastPage is always true.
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
