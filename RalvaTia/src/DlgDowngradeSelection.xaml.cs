using System;
using System.Windows;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgDowngradeSelection.xaml
    /// </summary>
    public partial class DlgDowngradeSelection : Window
    {
        /// <summary>
        /// Driver range to install after the downgrade. The choice names none, so it stays empty
        /// and the finish message asks for the previously selected range.
        /// </summary>
        public String m_FwDriverRange = String.Empty;
        /// <summary>
        /// 3 = Podium DD back to Motor firmware V30; 0 = nothing chosen.
        /// </summary>
        public int m_DowngradeLevel = 0;

        public DlgDowngradeSelection()
        {
            InitializeComponent();
        }

        private void btnOptionLeft_Click(object sender, RoutedEventArgs e)
        {
            if (true == rdoPDDMotorV30.IsChecked)
            {
                m_DowngradeLevel = 3;
            }
            DialogResult = true;
        }

        private void btnOptionRight_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
