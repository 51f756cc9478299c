/*
 * Ordered list of appenders; PxLogService writes each enabled message to them in list order.
 */
using System.Collections.Generic;

namespace Velrazo.Core.Services.Log
{
    public class PxAppendersCollection : List<IPxLogAppender>
    {
    }
}
