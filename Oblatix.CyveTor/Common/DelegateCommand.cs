/*
 * Wraps an Action as an ICommand whose enabled state its owner sets directly, rather than
 * computing it from the command parameter.
 */
using System;
using System.Windows.Input;

namespace Oblatix.CyveTor.Common
{
    /// <summary>
    /// A command that runs an action, enabled while <see cref="CanExecute"/> is set.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private bool _canExecute = true;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute
        {
            get => _canExecute;
            set
            {
                // Setting the same value raises no CanExecuteChanged, so bound controls are not
                // asked to query the command again.
                if (_canExecute == value)
                {
                    return;
                }

                _canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute;
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored, and Execute runs the action without checking CanExecute.
            _execute();
        }
    }
}
