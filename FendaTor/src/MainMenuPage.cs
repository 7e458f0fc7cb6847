/*
 * Declares three callback types that take no arguments: one returns a bool, and two return
 * nothing.
 */
using System.Windows.Controls;

namespace FendaTor
{
    public delegate bool DelegateSdkEventDataArrival();
    public delegate void DelegateDeviceSettingsChanged();
    public delegate void DelegateDriverUpdateDetected();
}
