/*
 * Declares delegates for value and state notifications and two device contracts: one reads and
 * writes 64-bit state words by numeric address or variable name, the other reads and writes double
 * parameter values.
 */
using System;
using System.Globalization;

namespace Velrazo.Core.NGManagers
{
    public delegate void ValuesReaded(object sender, ParametersEventArgs e);
    public delegate void ValuesWrited(object sender, ParametersEventArgs e);
    public delegate void StateUpdated(object sender, EventArgs e);

   
    public interface IPxIOStateProvider
    {
        ulong ReadStates(int addr);
        ulong ReadStates(string varName);
        void  WriteStates(int addr, ulong val);
        void WriteStates(string varName, ulong val);
    }

    public interface IPxParProvider
    {
        /// <summary>
        /// Takes the parameter descriptor and the double value to write as separate arguments.
        /// </summary>
        void WriteParameter(PxParameterData pd, double val);
        double ReadParameter(PxParameterData pd);

        NumberFormatInfo NumberFormatInfo
        {
            get;
        }
    }
}
