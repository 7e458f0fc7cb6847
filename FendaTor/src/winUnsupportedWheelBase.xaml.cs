using System.Windows;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for winUnsupportedWheelBase.xaml: tells that a discontinued wheel base is
    /// not supported.
    /// </summary>
    public partial class winUnsupportedWheelBase : Window
    {
        public winUnsupportedWheelBase()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
