/*
 * Modal dialog whose Finished button closes it with DialogResult true and whose Update button
 * closes it with DialogResult false, returned from ShowDialog.
 */
using System.Windows;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgWheelBaseV1.xaml
    /// </summary>
    public partial class DlgWheelBaseV1 : Window
    {
        public DlgWheelBaseV1()
        {
            InitializeComponent();
        }

        private void btnFinished_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }

}
