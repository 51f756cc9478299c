/*
 * Keeps the ordered variable list of one process-image side, each variable placed by a bit offset
 * and a bit size held as strings. Each real variable is also mirrored into the shared
 * configuration tree under a top-level node that the constructor creates. AddVar appends variables
 * and pads any hole between the previous end and the new start with a USINT filler that goes into
 * the list but gets no tree node. Dimension and OffsFirst read byte extents from the last and
 * first entries, so they give the full extent only when entries are in ascending offset order.
 * AllineateMemory maps occupied bits into a static bit map shared by every instance, then inserts
 * one-byte USINT fillers for each whole byte of every free run above the lowest offset.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{
    class IOcs
    {
        private string m_ByteSize;
        /// <summary>
        /// One int per bit: Mem flags a bit as taken (1) or free (0), and AddrList records the list
        /// index, from before any insertion, of the variable owning that bit.
        /// </summary>
        private struct Mvar
        {
            public int[] Mem;
            public int[] AddrList;
        }
        private MainCtrl MyForm;
        /// <summary>
        /// Static, so all IOcs instances share one map; each constructor resets Mem to null so the
        /// next AllineateMemory call sizes the arrays afresh.
        /// </summary>
        private static Mvar MyMem = new Mvar();

        private IList<VariableCs> MyVar = new List<VariableCs>();

//******************************************************************************
        public IOcs(MainCtrl My, string Txt, int IndexImg)
        {
            MyForm = My;
            // AddVar attaches variables to whichever top-level node is last, so this instance's
            // variables must be added before another top-level node is created.
            MyForm.ActualConfig.Nodes.Add(Txt, Txt, IndexImg, IndexImg);
            MyMem.Mem = null;
        }

        public int Dimension
        {
            get 
            {
                try
                {
                    // End of the last entry in bits, in whole bytes: last BitOffs 48 and BitSize
                    // 16 give 64 / 8 = 8. An empty list or an unparsable field lands in the catch
                    // and gives 0.
                    return (int.Parse(MyVar[MyVar.Count - 1].BitOffs) + int.Parse(MyVar[MyVar.Count - 1].BitSize)) / 8;
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Requires a non-empty list; a first offset of 20 bits gives 2, and the partial byte is
        /// dropped.
        /// </summary>
        public int OffsFirst
        {
            get
            { return int.Parse(MyVar[0].BitOffs) / 8; }
        }
        /// <summary>
        /// Linear scan over the parsed offsets; returns the first matching index, or -1 when no
        /// variable starts at that bit.
        /// </summary>
        public int GetIndexByBitOffs(int BitOffs)
        {
            for (int i = 0; i < MyVar.Count; i++)
            {
                if (BitOffs == int.Parse(MyVar[i].BitOffs))
                {
                    return i;
                }
            }
            return -1;
        }
        public string ByteSize
        {
            get { return m_ByteSize; }
            set { m_ByteSize = value; }
        }
        public IList<VariableCs> Variable
        {
            get { return MyVar; }
        }
//******************************************************************************
/// <summary>
/// Aggiunge variabile allebero di configurazione controllo transizione e dimensione
/// </summary>
/// <param name="Var">Variabile</param>
        public void AddVar(VariableCs Var, int Min, int Max)
        {
            int CountNodes;
            int CountTag;
            // The raw BitOffs strings are compared first, so a new variable with the same offset
            // text as the last one is appended without padding; otherwise the numeric end of the
            // last variable is compared with the new start.
            if (MyVar.Count > 0)
            {
                if(MyVar[MyVar.Count - 1].BitOffs != Var.BitOffs)
                {
                    // Controllo se la variabile che si insersce ha un indirizzo
                    // diverso dall'ultima variabile inserita.
                    int Last_BitOffs = int.Parse(MyVar[MyVar.Count
                                        - 1].BitOffs) + int.Parse(MyVar[MyVar.Count
                                        - 1].BitSize);
                    int Actual_BitOffs = int.Parse(Var.BitOffs);
                    if (Last_BitOffs != Actual_BitOffs)
                    {
                        //Ecco sono diversi inserisco una X_USINT a riempire
                        int Diff_BitOffs = Actual_BitOffs - Last_BitOffs;
                        // Example: a last variable at 0 with 16 bits ends at 16, and a new one at
                        // 32 gives a 16-bit filler at offset 16 whose name ends in "(2)", the byte
                        // count.
                        int NewSize = Diff_BitOffs / 8;
                        VariableCs _NewUsint = new VariableCs();
                        _NewUsint.BitOffs = Last_BitOffs.ToString();
                        _NewUsint.BitSize = Diff_BitOffs.ToString();
                        _NewUsint.DataType = "USINT";
                        _NewUsint.Name = "_TempAr_ETH_Var_" + MyForm.CountFittVar.ToString() 
                                    + "(" + NewSize.ToString() + ")";
                        // The counter lives on the form, so filler names stay distinct across all
                        // IOcs instances.
                        MyForm.CountFittVar++;
                        MyVar.Add(_NewUsint);
                    }
                }
            }
            MyVar.Add(Var);
            // The last top-level node is taken as this instance's node.
            CountNodes = MyForm.ActualConfig.Nodes.Count - 1;
            MyForm.ActualConfig.Nodes[CountNodes].Nodes.Add("Variable",
                "Variable", 15, 15).Tag = Var;
            // Index of the Variable node just added; it is tagged with Var so UpdateNodeData can
            // recognise it.
            CountTag = MyForm.ActualConfig.Nodes[CountNodes].Nodes.Count - 1;
            // Name must stay the first child, because UpdateNodeData rewrites Nodes[0].
            MyForm.ActualConfig.Nodes[CountNodes].Nodes[CountTag].Nodes.Add("Name",
                "Name = " + Var.Name, 16, 16);
            MyForm.ActualConfig.Nodes[CountNodes].Nodes[CountTag].Nodes.Add("DataType",
                "DataType = " + Var.DataType, 4, 4);
            MyForm.ActualConfig.Nodes[CountNodes].Nodes[CountTag].Nodes.Add("BitSize",
                "BitSize = " + Var.BitSize, 4, 4);
            MyForm.ActualConfig.Nodes[CountNodes].Nodes[CountTag].Nodes.Add("BitOffs",
                "BitOffs = " + Var.BitOffs, 4, 4);
        }
        /// <summary>
        /// Aggiorna i nodi dell'elemento in input
        /// </summary>
        /// <param name="tn">Nodo da aggiornare</param>
        public void UpdateNodeData(System.Windows.Forms.TreeNode tn)
        {
            if (tn == null) { return; } // Se nodo vuoto esco fuori
            if (!(tn.Tag is VariableCs)) { return; } //Se tag non in Sync. esco fuori
            VariableCs Temp = tn.Tag as VariableCs; //Creo riferimento dell'obj
            // Only the Name child is refreshed; the DataType, BitSize and BitOffs labels keep the
            // values written by AddVar.
            tn.Nodes[0].Text = "Name = " + Temp.Name;
        }

        public void AllineateMemory(string NameVar, ref int ProgCount)
        {
            int MaxIn = 0;
            // MinIn starts at Int32.MaxValue so the first offset replaces it; with an empty list
            // it stays there and the scan below skips every bit.
            int MinIn = Int32.MaxValue;

            int i;
            int BitOffs;
            int BitSize;
            // Lowest start and highest end in bits, taken over all entries regardless of their
            // order.
            for (i = 0; i < MyVar.Count; i++)
            {
                BitOffs = int.Parse(MyVar[i].BitOffs);
                if (BitOffs < MinIn) { MinIn = BitOffs; }
                BitSize = int.Parse(MyVar[i].BitSize);
                BitOffs += BitSize;
                if (BitOffs > MaxIn) { MaxIn = BitOffs; }
            }

            // The arrays are sized only when Mem is null, that is on the first call after an IOcs
            // constructor; later calls reuse that length, so every end offset must fit in it.
            if (MyMem.Mem == null)
            {
                MyMem.AddrList = new int[MaxIn];
                MyMem.Mem = new int[MaxIn];
            }
            // Resetto la variabile Mem;
            for (i = 0; i < MyMem.Mem.Length; i++ )
            {
                // Only Mem is cleared; AddrList keeps old indices, but it is read only for bits
                // that the marking loop sets again.
                MyMem.Mem[i] = 0;
            }
            // Marco le posizioni 
            for (i = 0; i < MyVar.Count; i++)
            {
                BitOffs = int.Parse(MyVar[i].BitOffs);
                BitSize = int.Parse(MyVar[i].BitSize);
                for (int z = BitOffs; z < BitOffs + BitSize; z++)
                {
                    // For overlapping variables the later index wins in AddrList.
                    MyMem.AddrList[z] = i;
                    MyMem.Mem[z] = 1;
                }
            }

            // FitterVar holds the fillers of the latest gap, which are inserted only when the next
            // gap yielding a filler is found, or after the scan. Count is how many fillers are
            // already in MyVar, PosM is the current list index of the variable owning the last
            // taken bit, and PosF is where pending fillers go.
            IList<VariableCs> FitterVar = new List<VariableCs>();
            int MarkPos = 0;
            int Count = 0;
            int PosM = 0;
            int PosF = 0;
            for (i=0; i < MyMem.Mem.Length; i++)
            {
                // Bits below the lowest offset are ignored, so no fillers ever precede the first
                // variable.
                if (i >= MinIn)
                {
                    if (MyMem.Mem[i] == 0)
                    {
                        MarkPos = i;
                        int Uscite = 0;
                        do
                        {
                            // Counts free bits from MarkPos. On the first taken bit k, i becomes
                            // k+1, the -2 sets it to k-1, and the outer i++ resumes the scan at k.
                            // A run reaching the array end exits with i equal to the length, which
                            // also ends the outer loop.
                            if (MyMem.Mem[i++] != 0)
                            {
                                i -= 2;
                                break;
                            }
                            Uscite++;
                        } while (i != MyMem.Mem.Length);

                        // Whole bytes only: a 12-bit gap gives 1 filler and leaves 4 bits
                        // uncovered, while a gap under 8 bits gives none and leaves PosF
                        // unchanged.
                        int SizeFit = Uscite / (1 * 8);
                        if (SizeFit > 0)
                        {
                            // AllinearMemory
                            if (FitterVar.Count != 0)
                            {
                                for (int Iz = 0; Iz < FitterVar.Count; Iz++)
                                {
                                    VariableCs V = new VariableCs();
                                    V.BitOffs = FitterVar[Iz].BitOffs;
                                    V.BitSize = FitterVar[Iz].BitSize;
                                    V.DataType = FitterVar[Iz].DataType;
                                    V.Name = FitterVar[Iz].Name;
                                    // Pending fillers go right after the variable preceding their
                                    // gap; since they land before the current variable, Count and
                                    // PosM grow with each insert so PosM again names that
                                    // variable's current index.
                                    MyVar.Insert(PosF + Iz, V);
                                    Count ++;
                                    PosM ++;
                                }
                                FitterVar.Clear();
                            }
                            // This gap's fillers go after the variable before it.
                            PosF = PosM + 1;
                        }
                        // One 8-bit USINT per whole byte, named NameVar plus the caller's counter,
                        // which advances through ref: a 24-bit gap at bit 40 gives fillers at
                        // offsets 40, 48 and 56.
                        for (int Iz = 0; Iz < SizeFit; Iz++)
                        {
                            VariableCs TempVar = new VariableCs();
                            TempVar.Name = NameVar + ProgCount.ToString();
                            ProgCount = ProgCount + 1;
                            TempVar.DataType = "USINT";
                            TempVar.BitSize = "8";
                            TempVar.BitOffs = MarkPos.ToString();
                            MarkPos += 8;
                            FitterVar.Add(TempVar);
                        }
                    }
                    else
                    {
                        // AddrList indices date from before any insertion, so adding Count
                        // converts them to the variable's current index.
                        PosM = MyMem.AddrList[i] + Count;
                    }
                }
            }

            // Fillers from the last gap have no later gap to trigger them, so they are inserted
            // here; after a trailing gap that is the end of the list.
            if (FitterVar.Count != 0)
            {
                for (int Iz = 0; Iz < FitterVar.Count; Iz++)
                {
                    VariableCs V = new VariableCs();
                    V.BitOffs = FitterVar[Iz].BitOffs;
                    V.BitSize = FitterVar[Iz].BitSize;
                    V.DataType = FitterVar[Iz].DataType;
                    V.Name = FitterVar[Iz].Name;
                    // Count and PosM are not advanced here because nothing reads them afterwards.
                    MyVar.Insert(PosF + Iz, V);
                }
                FitterVar.Clear();
            }
        }
    }
}
