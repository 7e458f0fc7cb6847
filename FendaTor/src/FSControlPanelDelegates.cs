/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace FendaTor
{
    public delegate void FSCplDelegateUpdateGui();
}
