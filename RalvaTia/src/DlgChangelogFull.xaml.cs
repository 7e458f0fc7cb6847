using System.Windows;
using System.Windows.Controls;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgChangelogFull.xaml
    /// </summary>
    public partial class DlgChangelogFull : Window
    {
        public DlgChangelogFull()
        {
            InitializeComponent();

            // Read the full changelog text
            string txt;
            // The text is read once here, so changes to the changelog appear only the next time
            // this window opens.
            Util.ChangelogFullGet(out txt);
            txtChangelog.Text = txt;
        }

        private void btnFinished_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes this modal window, and ShowDialog then returns true.
            DialogResult = true;
        }
    }
}
