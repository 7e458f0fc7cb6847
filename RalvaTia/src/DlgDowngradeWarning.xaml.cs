using System.Windows;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgDowngradeWarning.xaml
    /// </summary>
    public partial class DlgDowngradeWarning : Window
    {
        public DlgDowngradeWarning()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
