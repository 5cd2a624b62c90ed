/*
 * Wraps an action, and optionally a predicate, as a WPF ICommand so that a binding can run the
 * action directly. Both CanExecute and Execute ignore the command parameter.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Command that forwards execution to delegates
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action _execute;

        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers join CommandManager.RequerySuggested only when a predicate exists, so WPF
        /// re-queries CanExecute on input. Without a predicate the command is always executable and
        /// subscribers are never notified.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
