/*
 * Modal dialog that closes with DialogResult true from the Finished button and false from the
 * Update button, so a caller's ShowDialog result tells which was pressed.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgSteeringWheel.xaml
    /// </summary>
    public partial class DlgSteeringWheel : Window
    {
        public DlgSteeringWheel()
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
