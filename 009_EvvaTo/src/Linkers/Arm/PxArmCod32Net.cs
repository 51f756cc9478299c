/*
 * Holds the static state for a linker that compiles ARM modules into a byte buffer and writes the
 * result out as text files. The partial class's Scanner and compila_modulo drive the work, and the
 * asm_* emitters append bytes at pc. The StreamWriter fields stay open only while one module is
 * compiled. Because most fields are static, all instances share one buffer, one pc and one set of
 * writers.
 */
using System;
using System.IO;
using EvvaTo.Utility;
using EvvaTo.Linkers;
using EvvaTo.Linkers.Arm;

namespace EvvaTo.Linkers.Arm
{
    public partial class PxArmCod32Net
    {
        #region class members

        /// <summary>
        /// Code-size limit for one module; compila_modulo reports an overflow error once pc reaches
        /// this value.
        /// </summary>
        const int LEN_CODE = 1048576;

        public static String versione = "PXARMCODNET32 v. 1.0.0.00";
        /// <summary>
        /// Output bytes for the module being compiled, indexed by pc; the extra 100 bytes take
        /// anything emitted past LEN_CODE before the overflow check stops the module.
        /// </summary>
        public static sbyte[] codice = new sbyte[LEN_CODE + 100];

        public static StreamWriter lb;
        public static StreamWriter jp;
        public static StreamWriter global;
        public static StreamWriter ferr;
        public static StreamWriter notfoundW;
        public static StreamWriter fstr;
        public static StreamWriter fbp;
        public static StreamWriter t;
        public static String dati;
        public static String label;
        public static String cmd;
        sbyte flag_orc;
        sbyte flag_push_push;
        public static sbyte flag_push;
        public static sbyte flag_cv;
        public static sbyte fglobal;
        public static sbyte expr_float;
        sbyte stringhe;
        public static short cerr;
        public static short labela;
        public static short labelb;
        public static short errore;
        public static short k;
        public static int j;
        /// <summary>
        /// Next free index in codice, reset to 0 for each module; after a compile it equals the
        /// module size, which Scanner adds to start.
        /// </summary>
        public static int pc;
        public static int task;
        public static int init;
        public static int ad_var;
        public static int ad_vsd;
        public static int ad_vcb;
        public static int start;
        int cstr;

        public static int START_CODE;
        public static int START_VSTATIC;
        public static int START_VSYS;

        #endregion



        #region file Read
        StreamReader fc;
        StreamReader f;
        StreamReader notfound;
        StreamReader jpR;
        #endregion


        #region "EvvaTo<->Plugin"

        public PxBuildFileManager MyParam;
        #endregion
    }

}
