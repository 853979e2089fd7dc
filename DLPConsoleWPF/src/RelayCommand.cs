using System;
using System.Windows.Input;

namespace DLPConsoleWPF
{
    /// <summary>
    /// A command whose work and availability are delegates of the view model that owns it. Without
    /// a canExecute delegate it can always run; WPF asks again whenever the command manager
    /// suggests a requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// The same with a typed parameter, cast from the one WPF passes.
    /// </summary>
    public class RelayCommand<T> : RelayCommand
    {
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
            : base(p => execute((T)p),
                   canExecute == null ? null : new Predicate<object>(p => canExecute((T)p)))
        {
        }
    }
}
