using System;
using System.Windows.Input;

namespace SyriNex.Commands
{
    /// <summary>
    /// A command that runs an action with the command parameter; whether it can run is fixed when
    /// it is created.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly bool canExecute;

        public DelegateCommand(Action<object> execute, bool canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
