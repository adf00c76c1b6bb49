/*
 * Wraps a delegate and an optional predicate as an ICommand so controls can bind to an action;
 * Execute calls the delegate and CanExecute calls the predicate, passing the command parameter
 * through unchanged.
 */
using System;
using System.Windows.Input;

namespace edLib
{
    public class RelayCommand : ICommand
    {
        private readonly Action<Object> _execute;
        private readonly Predicate<Object> _canExecute;
        public RelayCommand(Action<Object> execute) : this(execute, null) { }

        public RelayCommand(Action<Object> execute, Predicate<Object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }


        [System.Diagnostics.DebuggerStepThrough]
        public Boolean CanExecute(Object parameter)
        {
            // With no predicate the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Handlers are hooked onto CommandManager.RequerySuggested, so WPF decides when to ask
        /// CanExecute again; the command never raises this event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(Object parameter)
        {
            _execute(parameter);
        }
    }
}
