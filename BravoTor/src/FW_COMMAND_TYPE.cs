using System;

namespace BravoTor
{
    /// <summary>
    /// Kind of command a macro runs; UNKNOWN until it is set.
    /// </summary>
    public enum FW_COMMAND_TYPE
    {
        UNKNOWN
    }
}
