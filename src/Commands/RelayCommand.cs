using System;
using System.Windows.Input;

namespace GalteNo.Commands
{
    /// <summary>
    /// An ICommand made from an execute action and a can-execute predicate, so view models can
    /// hand commands to buttons.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;
        private readonly Predicate<object> m_CanExecute;

        public RelayCommand(Action<object> a_Execute, Predicate<object> a_CanExecute)
        {
            m_Execute = a_Execute;
            m_CanExecute = a_CanExecute;
        }

        /// <summary>
        /// Joined to CommandManager.RequerySuggested so WPF asks CanExecute again after input.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object a_Parameter)
        {
            return m_CanExecute(a_Parameter);
        }

        public void Execute(object a_Parameter)
        {
            m_Execute(a_Parameter);
        }
    }
}
