// Stand-in for Xamarin.CommunityToolkit: AsyncCommand and AsyncCommand<T>.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Runs a task on Execute. It can always execute, also while a run is in progress; a failure of
    /// the task is rethrown, as by an async void handler.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;

        public AsyncCommand(Func<Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter) => await ExecuteAsync();

        /// <summary>
        /// The task that Execute runs, for a caller that waits for it.
        /// </summary>
        public Task ExecuteAsync() => _execute();
    }

    /// <summary>
    /// Like <see cref="AsyncCommand"/>, passing the command parameter, which must be a T.
    /// </summary>
    public class AsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> _execute;

        public AsyncCommand(Func<T, Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter) => await ExecuteAsync((T)parameter);

        /// <summary>
        /// The task that Execute runs, for a caller that waits for it.
        /// </summary>
        public Task ExecuteAsync(T parameter) => _execute(parameter);
    }
}
