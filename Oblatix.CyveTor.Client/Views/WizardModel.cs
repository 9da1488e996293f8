/*
 * A wizard page's model, holding the shared wizard state and raising property changes for
 * bindings. The host window calls CanMoveToNextPage and then GetNextPage. It listens to
 * UpdateNavigation to refresh its buttons and to CloseRequested to close with a given button.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Oblatix.CyveTor.Client.Views
{
    /// <summary>
    /// A page of a wizard: the wizard window asks it whether it may move on, then for the next page.
    /// </summary>
    public abstract class WizardModel<TState> : INotifyPropertyChanged
    {
        private string _name;
        private bool _isRefreshing;
        private bool _showCancelButton;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when what the wizard's navigation buttons allow may have changed.</summary>
        public event EventHandler UpdateNavigation;

        public event Action<MessageButtons> CloseRequested;

        public string Name
        {
            get => _name;
            // This setter, like those of IsRefreshing and ShowCancelButton, raises PropertyChanged
            // on every assignment, even when the value does not change.
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string HelpTopic { get; set; }

        public TState State { get; set; }

        /// <summary>The window that shows the wizard.</summary>
        public Window WindowHost { get; set; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool ShowCancelButton
        {
            get => _showCancelButton;
            set
            {
                _showCancelButton = value;
                OnPropertyChanged(nameof(ShowCancelButton));
            }
        }

        public abstract bool IsLastPage { get; }

        /// <summary>
        /// Does nothing here; derived pages override it to act when their view loads.
        /// </summary>
        public virtual void OnViewLoaded(bool isReloaded)
        {
        }

        public abstract Task<bool> CanMoveToNextPage();

        public abstract WizardModel<TState> GetNextPage();

        /// <summary>
        /// The public way to cancel; it only forwards to the OnCancel hook, which does nothing
        /// unless overridden.
        /// </summary>
        public void Cancel()
        {
            OnCancel();
        }

        protected virtual void OnCancel()
        {
        }

        protected void OnCloseRequested(MessageButtons result)
        {
            // With no handler attached, the ?. skips the call and the request is dropped.
            CloseRequested?.Invoke(result);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnUpdateNavigation()
        {
            UpdateNavigation?.Invoke(this, EventArgs.Empty);
        }
    }
}
