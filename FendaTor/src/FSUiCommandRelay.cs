using System;
using System.Windows;
using System.Windows.Input;

namespace FendaTor {
    /* --------------------     C L A S S     FSUiCommandRelay     ---------------------- */
    /// <summary> 'Relay' command with boolean return method CanExecute.
    /// Usage: FSUiCommandRelay(Execute method) : (this(Execute, null)) or
    /// 		FSUiCommandRelay(Execute method, CanExecute method). 
    /// </summary>
    public class FSUiCommandRelay : System.Windows.Input.ICommand {
        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested, so WPF re-queries CanExecute by itself
        /// after input or focus changes, and nothing here has to raise the event.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        // Priv. readonly members:
        private readonly Action<object> m_Execute;
        private readonly Predicate<object> m_CanExecute;

        public FSUiCommandRelay(Action<object> Execute)
                : this(Execute, null) { }		// Ok, assumes execute true, if no CanExecute setup !

        public FSUiCommandRelay(Action<object> Execute, Predicate<object> CanExecute) {
            // Rejecting null here lets Execute call the action without a check.
            if (Execute == null) {
                throw new ArgumentNullException("execute");
            }
            m_Execute = Execute;
            m_CanExecute = CanExecute;
        }

        public bool CanExecute(object Parameters) {
            // Without a predicate the command is always enabled.
            return m_CanExecute == null || m_CanExecute(Parameters);
        }

        public void Execute(object parameters) {
            m_Execute(parameters);
        }
    } // End of  C L A S S     FSUiCommandRelay
}
