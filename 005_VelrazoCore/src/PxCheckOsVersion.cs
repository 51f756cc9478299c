/*
 * Reports whether the OSPlatformId of a new OperatingSystemVersion equals the given id.
 */
namespace Velrazo.Core
{
    public class PxCheckOsVersion
    {
        public static bool IsSystemOk(OSPlatformId id)
        {
            OperatingSystemVersion os = new OperatingSystemVersion();
            return os.OSPlatformId == id;
        }
    }
}
