using System;

namespace VTBBuilder
{
    /// <summary>
    /// Parametri di Build
    /// </summary>
    public class ParamBuild
    {
        /// <summary>
        /// Board type codes, stored in TipoScheda.
        /// </summary>
        public const Int32 NGQ = 0;
        public const Int32 NGMEVO = 1;
        public const Int32 NG35 = 2;
        public const Int32 NGWARP = 3;

        /// <summary>
        /// Provider da utilizzare per la costruzione del file Vtb
        /// </summary>
        public IBuilderProvider Provider;

        /// <summary>
        /// Percorso applicazione
        /// </summary>
        public String ApplicationPath;

        /// <summary>
        /// Percorso Vtb System
        /// </summary>
        public String VTBSystemPath;

        /// <summary>
        /// Percorso di destinazione
        /// </summary>
        public String DestinationPath;

        /// <summary>
        /// Nome protocollo
        /// </summary>
        public String NomeProtCan;

        /// <summary>
        /// Nome file copilazione
        /// </summary>
        public String FileNameCop;

        /// <summary>
        /// Nome Protocollo
        /// </summary>
        public String NomeProtEth;

        /// <summary>
        /// Nome file configurazione
        /// </summary>
        public String FileNameEth;

        /// <summary>
        /// Nome programma progetto PXP corrispondente
        /// </summary>
        public String NameProgPxp;

        /// <summary>
        /// Scheda su cui effettuare build
        /// </summary>
        public Int32 TipoScheda;

        /// <summary>
        /// BlockCode
        /// </summary>
        public Int32 MemC;

        /// <summary>
        /// Tabelle
        /// </summary>
        public Int32 MemBl;

        /// <summary>
        /// Linguaggio Ladder
        /// </summary>
        public Int32 MemProg;

        /// <summary>
        /// Tau
        /// </summary>
        public Int32 Tau;

        /// <summary>
        /// TLuce
        /// </summary>
        public Int32 TLuce;

        /// <summary>
        /// Time Tau
        /// </summary>
        public Int32 TauTime;

        /// <summary>
        /// NodiCan
        /// </summary>
        public Int32 nNodi;

        /// <summary>
        /// Numero di elementi
        /// </summary>
        public Int32 ContaPag;

        /// <summary>
        /// Defaults: NG35 board, memory areas 0, 1 and 1, no protocol selected on either bus, and
        /// one node and one element.
        /// </summary>
        public ParamBuild()
        {
            Provider = null;

            TipoScheda = NG35;

            MemC = 0;
            MemBl = 1;
            MemProg = 1;

            NomeProtCan = "NESSUNO";
            FileNameEth = "NESSUNO";

            Tau = 2;
            TLuce = 10;
            TauTime = 5;
            nNodi = 1;
            ContaPag = 1;
        }

        /// <summary>
        /// Returns startAddr plus the header size in bytes. Every page entry takes 21 bytes (1 + 16
        /// + 4), and the trailing fields add 23 bytes.
        /// </summary>
        public static UInt32 CalcolaDimHeader(UInt32 startAddr, Int32 numPages)
        {
            UInt32 sStr = startAddr;
            Int16 sTipo = 0;

            // The first three entries are always counted, even when numPages is below 3. So any
            // numPages of 2 or less gives startAddr + 86.
            sStr += 1 + 16 + 4;
            sStr += 1 + 16 + 4;
            sStr += 1 + 16 + 4;

            // The loop counts one more entry for each page from 3 up to numPages. For numPages ≥ 2
            // the total is startAddr + 21 × (numPages + 1) + 23, so numPages 3 with startAddr 0
            // gives 84 + 23 = 107.
            sTipo = 3;
            // sTipo is an Int16 and would wrap at 32767, so numPages must stay below that for the
            // loop to end.
            for (; sTipo < numPages + 1; sTipo++)
                sStr += 1 + 16 + 4;

            // The fixed trailing fields add 9 + 5 + 5 + 3 + 1 = 23 bytes.
            sStr += 9;
            sStr += 5;
            sStr += 5;

            sStr += 3;
            sStr++;

            return sStr;
        }
    }
}
