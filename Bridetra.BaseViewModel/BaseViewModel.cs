using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Bridetra.BaseViewModel
{
    /// <summary>
    /// Base of every view model and DTO: property change notification and the lookup event
    /// that a list window raises when a row is chosen for another editor.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public delegate void SelectedItemLookupEventHandler(object oList, object oSelectedItem);
        public event SelectedItemLookupEventHandler SelectedItemLookupEvent;

        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaiseSelectedItemLookupEvent(object list, object selectedItem)
        {
            SelectedItemLookupEvent?.Invoke(list, selectedItem);
        }
    }

    /// <summary>Command taking (canExecute, execute), re-queried by WPF's CommandManager.</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;

        public RelayCommand(Predicate<T> canExecute, Action<T> execute)
        {
            _canExecute = canExecute;
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter is T t ? t : default);
        }

        public void Execute(object parameter)
        {
            _execute(parameter is T t ? t : default);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
