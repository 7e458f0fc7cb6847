/*
 * Declares a callback type with the standard WPF routed-event handler signature.
 */
using System.Windows;

namespace FendaTor
{
    public delegate void DelegatePageHelpEventLinkClick(object sender, RoutedEventArgs e);
}
