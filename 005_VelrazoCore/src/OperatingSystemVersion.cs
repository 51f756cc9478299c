using System;

namespace Velrazo.Core
{
    /// <summary>
    /// The operating system the program runs on.
    /// </summary>
    public class OperatingSystemVersion
    {
        /// <summary>
        /// The platform id the system reports; OSPlatformId keeps its numbers.
        /// </summary>
        public OSPlatformId OSPlatformId
        {
            get { return (OSPlatformId)(int)Environment.OSVersion.Platform; }
        }
    }
}
