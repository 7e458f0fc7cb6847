/*
 * Holds one bindable input entry: a button label plus two byte values. Each setter stores a new
 * value and raises PropertyChanged only when the value actually differs, so bound views skip
 * redundant refreshes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FendaTor
{
  public class InputModel : INotifyPropertyChanged
  {
    public string Button
    {
      get
      {
        return m_Button;
      }
      set
      {
        if (m_Button != value)
        {
          m_Button = value;
          NotifyPropertyChanged();
        }
      }
    }
    private string m_Button;
    public byte BufIndex
    {
      get
      {
        return m_BufIndex;
      }
      set
      {
        if (m_BufIndex != value)
        {
          m_BufIndex = value;
          NotifyPropertyChanged();
        }
      }
    }
    private byte m_BufIndex;
    public byte Value
    {
      get
      {
        return m_Value;
      }
      set
      {
        if (m_Value != value)
        {
          m_Value = value;
          NotifyPropertyChanged();
        }
      }
    }
    private byte m_Value;

    /// <summary>
    /// Shows only the button label, for example in a list, and returns null until Button has been
    /// set.
    /// </summary>
    public override string ToString()
    {
      return Button;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName supplies the calling setter's property name, such as "Value", so no string
    /// literal has to match it.
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
