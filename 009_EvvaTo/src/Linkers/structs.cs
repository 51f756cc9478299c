/*
 * Holds shared linker data. PxLinkerMessages keeps static error and warning tables and forwards
 * formatted messages to the optional Verbose sink, and StructPag is one header table entry that
 * Build fills and writes. The message tables are built on first lookup and rebuilt after Reset,
 * and since they are static, every caller in the process shares the same tables and sink.
 */
using System;
using System.Runtime.CompilerServices;

namespace EvvaTo.Linkers
{
    public class PxLinkerMessages
    {
        public static string[] LinkerError ;
        public static string[] LinkerWarning ;

        /// <summary>
        /// When Verbose is null, each SetVerbose method returns an empty string and reports
        /// nothing.
        /// </summary>
        public static IPxLinkVerbose Verbose { get; set; }

        public static void Reset()
        {
			// The next GetErrorMessage or GetWarningMessage call rebuilds the dropped tables.
			LinkerError		 = null;
			LinkerWarning	 = null;
        }

        public static string SetVerboseMessage(string msg)
        {
            if (Verbose == null) return string.Empty;
            Verbose.SetMessage(msg);
            return msg;
        }
        
        public static string SetVerboseError(int errNum)
        {
            if (Verbose == null) return string.Empty;
            string error = GetErrorMessage(errNum);
            Verbose.AddError(errNum, error);
            return error;
        }

        public static string SetVerboseError(int errNum,object data)
        {
            if (Verbose == null) return string.Empty;

            string error = string.Empty;
            // The template is looked up by number and filled by sprintf before the error goes to
            // Verbose.
            EvvaTo.Utility.BuilderUtils.sprintf(ref error, GetErrorMessage(errNum), data);
            Verbose.AddError(errNum, error);
            return error;
        }
        public static string SetVerboseError(int errNum, object data1, object data2)
        {
            if (Verbose == null) return string.Empty;

            string error = string.Empty;
            EvvaTo.Utility.BuilderUtils.sprintf(ref error, GetErrorMessage(errNum), data1, data2);
            Verbose.AddError(errNum, error);
            return error;
        }

        public static string SetVerboseError(int errNum, object[] data)
        {
            if (Verbose == null) return string.Empty;

            string error = string.Empty;
            // The cast to object passes the array as one value rather than as separate arguments.
            EvvaTo.Utility.BuilderUtils.sprintf(ref error, GetErrorMessage(errNum), (object)data);
            Verbose.AddError(errNum, error);
            return error;
        }

        public static string SetVerboseWarning(int errNum)
        {
            if (Verbose == null) return string.Empty;
            string error = GetWarningMessage(errNum);
            Verbose.AddWarning(errNum, error);
            return error;
        }
        public static string SetVerboseWarning(int errNum, object[] data)
        {
            if (Verbose == null) return string.Empty;

            string error = string.Empty;
            // The cast to object passes the array as one value, as in the error overload.
            EvvaTo.Utility.BuilderUtils.sprintf(ref error, GetWarningMessage(errNum), (object)data);
            Verbose.AddWarning(errNum, error);
            return error;
        }

        #region LinkerError

        public static string GetErrorMessage(int idx)
        {
            // Out-of-range numbers return a text instead of throwing; with 14 entries, idx 14
            // returns Error 14 not found.
            if (LinkerError == null) InitializeErrors();
            
            if (idx < 0 || idx >= LinkerError.Length)
                return "Error " + idx.ToString() + " not found";
            return LinkerError[idx];
        }

        private static void InitializeErrors()
        {
            // The array index equals the number in the EL code, so entries must stay in this
            // order.
            LinkerError = new[]
            {
                "EL0000 : Unknown error ({0})",
                "EL0001 : Label <{0}> not found",
                "EL0002 : Instruction not exist ({0})",
                "EL0003 : Format of variable is not valid ({0})",
                "EL0004 : Conflict of format ({0})",
                "EL0005 : Code overflow ({0})",
                "EL0006 : String after ENDS ({0})",
                "EL0007 : String not found ({0})",
                "EL0008 : Bit overflow ({0})",
                "EL0009 : Entry-point not found",
                "EL0010 : JMP not menaged ({0})",
                "EL0011 : Label <{0}> displacement",
                "EL0012 : ASM Error : {0};",
                "EL0013 : ASM Error : {0} {1};",
            };
        }
        #endregion

        #region LinkerWarnings

        public static string GetWarningMessage(int idx)
        {
            // Only one warning exists, so any idx other than 0 returns Warning idx not found.
            if (LinkerWarning == null) InitializeWarning();

            if (idx < 0 || idx >= LinkerWarning.Length)
                return "Warning " + idx.ToString() + " not found";
            return LinkerWarning[idx];
        }

        private static void InitializeWarning()
        {
            LinkerWarning = new[]
            {
                "WL0000 : Unknown warning ({0})",
            };
        }
        #endregion
    }

    /// <summary>
    /// One header table entry: a single ID byte followed by five Int32 values, 21 bytes in the
    /// image. Dest, nbyte (end minus start plus one), Init and Task come from a .cod header, and
    /// Punta is the image address that AggiornaPuntatori assigns.
    /// </summary>
    public class StructPag
    {
        public SByte ID;
        public Int32 Punta;
        public Int32 nbyte;
        public Int32 Dest;
        public Int32 Init;
        public Int32 Task;
    }

    public class var
    {
        public static SByte tipo;
        public static SByte bit;
        public static Int32 ad;
        public static SByte form;
        public static Double f;
    }
}
