/*
 * Appender with no members of its own; it inherits the base's empty Write, so it discards
 * messages.
 */
namespace Velrazo.Core.Services.Log
{
    public class PxRemoteLogAppender : PxLogAppenderBase
    {
    }
}
