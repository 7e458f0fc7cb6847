/*
 * Modal dialog with two closing buttons: Finished sets DialogResult true and Update sets false,
 * which ends ShowDialog and returns that value to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Media;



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
            DialogResult = true;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

    }
}
