// Stand-in for Prism's commands (not the real library): commands that run a delegate, and a
// composite command that runs every command registered with it.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();

        public void RegisterCommand(ICommand command)
        {
            _commands.Add(command);
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// This is always true here, even with no commands registered, whereas Prism's
        /// CompositeCommand answers false when it holds no command that can run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in _commands.ToArray())
                command.Execute(parameter);
        }
    }
}
