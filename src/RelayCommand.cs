/*
 * Adapts delegates to the WPF ICommand interface: Execute calls the stored action and CanExecute
 * calls the optional predicate, with no predicate meaning always executable. The parameterless
 * overloads wrap their delegates so that the command parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace Installer.Helpers
{
    public class RelayCommand : ICommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public RelayCommand(Action execute)
        {
            _execute = (o) => { execute(); };
        }

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = (o) => { execute(); };
            _canExecute = (o) => { return canExecute(); };
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Handlers subscribe to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on
        /// its own input events instead of on an explicit raise.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
