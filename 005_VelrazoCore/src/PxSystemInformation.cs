using System;

namespace Velrazo.Core
{
    /// <summary>
    /// Values match the platform identifiers the operating system reports, so their order and
    /// numbers must stay fixed.
    /// </summary>
    public enum OSPlatformId
    {
        // Windows 3.1, Windows for Workgroups, and Win32s (running on any version).

        Win32s = 0,

        // Win32 on Windows 95 or 98, Windows Me.

        Win32Windows = 1,

        // Win32 on Windows NT 4.0, Windows 2000 and later.

        Win32NT = 2,

        // Windows CE

        WinCE = 3
    }

    /// <summary>
    /// Build numbers of the named releases; None means none of them.
    /// </summary>
    public enum OSBuildNumber
    {
        None = 0,
        Win2000SP4 = 2195,
        WinXPSP2 = 2600,
        Win2003SP1 = 3790
    }

    /// <summary>
    /// Zero is reserved for an unknown product type.
    /// </summary>
    public enum OSProductType
    {
        Invalid = 0,
        Workstation = 1,
        DomainController = 2,
        Server = 3
    }

    /// <summary>
    /// Identifies the operating system version of the current platform
    /// </summary>
    public enum OSVersion
    {
        Win32s,
        Win95,
        Win98,
        WinME,
        WinNT351,
        WinNT4,
        Win2000,
        WinXP,
        Win2003,
        WinCE
    }
    /// <summary>
    /// Identifies suite on Windows  Server products
    /// </summary>
    [Flags]
    public enum OSSuites
    {
        /// <summary>
        /// Bit flags; a server may report several suites combined with OR.
        /// </summary>
        None = 0,
        SmallBusiness = 0x00000001,
        Enterprise = 0x00000002,
        BackOffice = 0x00000004,
        Communications = 0x00000008,
        Terminal = 0x00000010,
        SmallBusinessRestricted = 0x00000020,
        EmbeddedNT = 0x00000040,
        Datacenter = 0X00000080,
        SingleUserTS = 0x00000100,
        Personal = 0x00000200,
        Blade = 0x00000400,
        EmbeddedRestricted = 0x00000800
    }
}
