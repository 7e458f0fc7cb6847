/*
 * Holds a button label, a byte index and a byte value for data binding, raising PropertyChanged
 * only when a setter stores a different value. ToString returns the label, so list controls
 * display it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RaldeVex;

namespace FendaTor
{
    public class InputModel : INotifyPropertyChanged
    {
        private string m_Button;
        private byte m_BufIndex;
        private byte m_Value;

        public string Button
        {
            get { return m_Button; }
            set
            {
                // Assigning the value already held raises no event, which keeps bound views from
                // refreshing needlessly.
                if (m_Button != value)
                {
                    m_Button = value;
                    NotifyPropertyChanged(nameof(Button));
                }
            }
        }

        public byte BufIndex
        {
            get { return m_BufIndex; }
            set
            {
                if (m_BufIndex != value)
                {
                    m_BufIndex = value;
                    NotifyPropertyChanged(nameof(BufIndex));
                }
            }
        }

        public byte Value
        {
            get { return m_Value; }
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    NotifyPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// Returns null until Button has been set.
        /// </summary>
        public override string ToString() => Button;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter passes its name explicitly, so the CallerMemberName default is never used.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
