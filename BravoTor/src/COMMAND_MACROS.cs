using System;

namespace BravoTor
{
    /// <summary>
    /// One entry of a macro's command list (FWMacros.ListMacros).
    /// </summary>
    public struct COMMAND_MACROS
    {
    }
}
