using System;

namespace BravoTor
{
    /// <summary>
    /// Mode of the USB adapter, as kept in the ActiveCsusb registry value.
    /// </summary>
    public enum FW_CSUSB_TYPE
    {
        HB,
        GS,
        PEDAL
    }
}
