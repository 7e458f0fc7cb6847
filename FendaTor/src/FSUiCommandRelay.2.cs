/*
 * Implements ICommand by forwarding Execute and CanExecute to delegates supplied at construction,
 * and with no predicate the command is always executable. CanExecuteChanged subscriptions are
 * passed to CommandManager.RequerySuggested, so WPF decides when bound controls re-query.
 */
using System;
using System.Windows.Input;

namespace FendaTor
{
    public class FSUiCommandRelay : ICommand
    {
        #region Fields

        readonly Action<object> m_Execute;
        readonly Predicate<object> m_CanExecute;

        #endregion // Fields

        #region Constructors

        public FSUiCommandRelay(Action<object> Execute)
            : this(Execute, null)
        {
        }

        public FSUiCommandRelay(Action<object> Execute, Predicate<object> CanExecute)
        {
            // Only the execute delegate is required, while a null predicate is allowed and treated
            // as always true.
            if (Execute == null)
                throw new ArgumentNullException("execute");
            m_Execute = Execute;
            m_CanExecute = CanExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object Parameters)
        {
            return m_CanExecute == null ? true : m_CanExecute(Parameters);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameters)
        {
            // The parameter is passed through unchanged, and CanExecute is not checked here.
            m_Execute(parameters);
        }

        #endregion
    }
}
