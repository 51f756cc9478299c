/*
 * Process-wide settings object created lazily on the first read of Instance. It holds project
 * paths, the cycle time and an Arguments collection, and resolves the effective cycle time through
 * TAU.
 */
using System;
using System.Globalization;

namespace PxEtCatConfig
{
    public class PxEtCatSettings
    {
        static PxEtCatSettings _instance;
        Arguments _arguments;
        /// <summary>
        /// Number format with "." as the decimal separator, so TAU parses the same under any
        /// culture.
        /// </summary>
        NumberFormatInfo _ni = null;

        #region Ctrl Public Option
        // path della directory di progetto
        public String PathPxp { get; set; }

        // nome del file di progetto
        public String PxpName { get; set; }

        // tempo di ciclo
        public double VTBTau { get; set; }

        public String LastPathXml { get; set; }

        #endregion // Ctrl Public Option

        #region Public Properties
        public Arguments Arguments
        {
            get
            {
                return _arguments;
            }
        }

        public NumberFormatInfo NI
        {
            get
            {
                return _ni;
            }
        }

        public static PxEtCatSettings Instance
        {
            get
            {
                // Created on first access; the private constructor leaves this as the only way to
                // obtain one.
                if (_instance == null)
                {
                    _instance = new PxEtCatSettings();
                }
                return _instance;
            }
        }
        #endregion // Public Properties

        #region Private Constructor

        private PxEtCatSettings()
        {
            Init();
        }

        private void Init()
        {
            _arguments = new Arguments();

            _ni = new NumberFormatInfo();
            _ni.NumberDecimalSeparator = ".";
        }
        #endregion // Private Constructor

        #region public Functions

        #region Arguments Functions

        /// <summary>
        /// Resolution order: a positive VTBTau wins, otherwise the "TAU" argument is used, and a
        /// missing, empty or unparsable argument gives 2.0. Commas become dots before parsing, so
        /// "1,5" yields 1.5.
        /// </summary>
        public double TAU
        {
            get
            {
                if (this.VTBTau > 0)
                    return this.VTBTau;

                if (!this.Arguments.ContainsKey("TAU"))
                    return 2.0;

                string ts = this.Arguments["TAU"];
                if (String.IsNullOrEmpty(ts))
                    return 2.0;

                if (ts.IndexOf(',') >= 0)
                    ts = ts.Replace(',', '.');

                double tau = 2.0;
                try
                {
                    tau = Convert.ToDouble(ts, this.NI);
                }
                catch
                {
                    tau = 2.0;
                }

                return tau;
            }
        }

        #endregion // Arguments Functions

        #endregion // public Functions
    }
}
