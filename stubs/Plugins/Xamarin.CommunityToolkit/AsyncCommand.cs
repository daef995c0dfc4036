// Stand-in for Xamarin.CommunityToolkit.ObjectModel: AsyncCommand and AsyncCommand<T>.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand<T> : ICommand
    {
        readonly Func<T, Task> _execute;

        public AsyncCommand(Func<T, Task> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }

        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        /// <summary>
        /// A parameter of another type becomes default here; the toolkit throws instead.
        /// </summary>
        public async void Execute(object parameter) => await _execute(parameter is T t ? t : default);
    }

    public class AsyncCommand : AsyncCommand<object>
    {
        public AsyncCommand(Func<Task> execute) : base(_ => execute()) { }
    }
}
