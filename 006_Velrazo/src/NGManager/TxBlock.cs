/*
 * Event data for a transfer: total bytes, bytes sent so far and elapsed time in milliseconds, with
 * the progress percentage worked out on demand.
 */
using System;

namespace Velrazo.NGManager
{
    public class TxBlock:EventArgs
    {
        int partial;
        int total;

        double percent, divisor;

        double time;

        /// <summary>
        /// The argument order is total, partial, time, which differs from the field order above.
        /// </summary>
        public TxBlock(int total, int partial, double time)
        {
            this.partial = partial;
            this.total = total;
            this.time = time;
        }

        public int PercentTx
        {
            // Both counts are converted to double before dividing, so the division is not an
            // integer one. For example, 150 of 400 gives 37.5, and the cast truncates it to 37.
            // Results over 100, including a partial count above zero with a total of zero
            // (infinity), are capped at 100.
            get
            {
                percent = partial;
                divisor = total;
                percent = percent / divisor * 100;
                if (percent > 100)
                    percent = 100;
                return (int)percent;
            }
        }

        public double TotalTimeMs
        {
            get { return time; }
        }

        public int PartialTx
        {
            get { return partial; }
        }

        public int TotalBytes
        {
            get { return total; }
        }
    }
}
