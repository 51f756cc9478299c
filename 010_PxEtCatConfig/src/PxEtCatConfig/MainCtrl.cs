/*
 * Loads an XML network description (master, slaves, cyclic frames and the process image) into
 * in-memory objects and a tree view. On save it writes a generated .PxE text file and an updated
 * copy of that XML. LoadXml resets the shared state and then runs the section loaders in a fixed
 * order. The master must exist before its init commands are added, and slaves must be loaded
 * before inputs and outputs, because the variable filters use the slaves' bit ranges. Tree
 * selection routes the tagged object of the chosen node to one of five reusable editor pages.
 * Before the selection moves, the previous node's edits are applied back. InternalSaveCfg applies
 * pending edits, validates names, updates the cycle time, emits the text, then calls ModifyXmlData
 * to write names and shift times into the new XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using PxEtCatConfig.Data;
using Velrazo.Ethercat.Custom;
using PxEtCatConfig.Editors;

namespace PxEtCatConfig
{
	/// <summary>
	/// Xml document manager class
	/// </summary>
	public class MainCtrl : UserControl
	{
        #region Constants and fileds

		internal const string TEMP_FITT = "_TempAr_ETH_Var_";

        /// <summary>
        /// True while there are no unsaved changes. LoadXml sets it false when no output path is
        /// known, UpdateNodeData sets it false after an edit, and a successful InternalSaveCfg sets
        /// it true again. Main_FormClosing reads it to decide whether to ask before exit.
        /// </summary>
        private bool CfgSave = true;
        /// <summary>
        /// One entry per Slave element, in document order. Later code looks slaves up by position,
        /// so index i must stay paired with the i-th Slave element.
        /// </summary>
        private IList<SlaveCs> MySlaves = new List<SlaveCs>();
        /// <summary>
        /// StartOffsetInput and StartOffsetOutput hold the smallest byte offset (BitOffs / 8) of
        /// any Variable in the Inputs or Outputs section. InternalSaveCfg uses them to make cyclic
        /// frame offsets relative. ProgCount is passed by reference to both AllineateMemory calls,
        /// so the second call continues the count the first one reached.
        /// </summary>
        internal int CountFittVar, StartOffsetInput, StartOffsetOutput, ProgCount = 0;
        /// <summary>
        /// Created by LoadSectionInfoMaster and null until then. LoadSectionInitCmdMaster,
        /// UpdateTAU and InternalSaveCfg dereference it.
        /// </summary>
        private MasterCs MyMaster;
        private CyclicCs MyCyclicC;
        /// <summary>
        /// Hold the Inputs and Outputs variables of the process image, rebuilt on every load.
        /// UpdateNodeData tells the two apart by list membership.
        /// </summary>
        private IOcs MyInputs, MyOutputs;
        /// <summary>
        /// Running number given to each init command in load order: master commands first, then
        /// mailbox commands, then slave InitCmds. LoadXml restarts it at 1.
        /// </summary>
        private int IndexInit;
        /// <summary>
        /// Each editor page is created once and reused. Selecting a node only swaps its Data and
        /// makes it the current page.
        /// </summary>
        private NullPage _nullPage = new NullPage();
        private VariablePage _varPage = new VariablePage();
        private InitCmdPage _initCmdPage = new InitCmdPage();
        private MasterPage _masterPage = new MasterPage();
        private DCPage _dcPage = new DCPage();

        private PxEtCatSettings _settings;
        /// <summary>
        /// Node whose data the visible page is editing. BeforeSelect writes that page's edits back
        /// to it before the selection changes.
        /// </summary>
        private TreeNode _prevNode;

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="MainCtrl"/> class.
		/// </summary>
		public MainCtrl()
		{
            _settings = PxEtCatSettings.Instance;
			InitializeComponent();
            
            // Must follow InitializeComponent, because pxPager is created there.
            InitializePages();
            pxPager.ApplyDataOnChange = true;
            // Defaults to showing the confirmation box. A host that saves without user interaction
            // can switch it off.
            ShowSaveMessage = true; 
		}

        /// <summary>
        /// Get or sets the path of the output pxe file
        /// </summary>
        /// <value>Path</value>
        public string PxeFile { get; set; }

        /// <summary>
        /// Gets or set the path of the actual source file
        /// </summary>
        /// <value>a string.</value>
        public string SourceFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [external TAU].
        /// </summary>
        /// <value>The AU.</value>
        public double ExternalTAU
        {
            // The getter reads TAU while the setter writes VTBTau, so the two directions go
            // through different settings members.
            get { return _settings.TAU; }
            set { _settings.VTBTau = value; }
        }

        /// <summary>
        /// Flag for automatic save message showing. It should be used if 
        /// you want to not show any modal dialog during save. When property 
        /// is TRUE a message is shown at the end of every save.
        /// </summary>
        public bool ShowSaveMessage { get; set; }

		/// <summary>
		/// Imports the CFG.
		/// </summary>
		public string ImportCfg()
		{
            // Stays empty when the dialog is cancelled, so callers can test for an empty result.
            string xmlPath = string.Empty;
			OpenFileDialog Open_Dialog = new OpenFileDialog();
			Open_Dialog.Filter = "File XML (*.xml)|*.xml";
			Open_Dialog.Title = "Load XML file";
			if (Open_Dialog.ShowDialog() == DialogResult.OK)
			{
				// LoadXml reports its own errors in a message box, so the chosen path is returned
				// even when parsing fails.
				LoadXml(Open_Dialog.FileName);
                xmlPath = Open_Dialog.FileName;
			}
            return xmlPath; 
		}

        /// <summary>
        /// Saves the CFG.
        /// </summary>
        /// <param name="str">The STR.</param>
        public void SaveCfg(string str)
        {
            // A null or empty argument keeps the stored output path. InternalSaveCfg only prompts
            // for a path if that stored value is empty too.
            if (!String.IsNullOrEmpty(str))
            {
                _settings.PathPxp = str;
            }
            InternalSaveCfg();
        }

        /// <summary>
        /// Initializes the pages.
        /// </summary>
        protected void InitializePages()
        {
            // adding pages with their own controls.
            pxPager.AddPage(_nullPage);
            // Pages are registered once. From then on only CurrentPage changes, in
            // ActualConfig_AfterSelect and LoadXml.
            pxPager.AddPage(_varPage);
            pxPager.AddPage(_masterPage);
            pxPager.AddPage(_initCmdPage);
            pxPager.AddPage(_dcPage);

            // Show initial page.
            pxPager.ShowPage(_nullPage.Name);
        }

		/// <summary>
		/// Retrive the range of Input Variabili and force it.
		/// </summary>
		/// <param name="RangeMax">The range max.</param>
		/// <param name="RangeMin">The range min.</param>
		void GetRangeVarInput(out int RangeMax, out int RangeMin)
		{
			// Scans every slave that has a receive entry. RangeMax is the largest BitStart +
			// BitLength and RangeMin the smallest BitStart. For example, entries (80, 16) and (96,
			// 8) give max 104 and min 80. With no such slave the result stays -1 / int.MaxValue,
			// and no variable can pass the callers' range test.
			int Offset = -1;
			int Step = int.MaxValue;
			for (int Cont = 0; Cont < MySlaves.Count; Cont++)
			{
				if (MySlaves[Cont].ProcessData.MyReceive != null)
				{
                    // Both values are stored as text. An empty or non-numeric BitStart or
                    // BitLength throws FormatException, which reaches the caller's catch block.
                    int Inizio = int.Parse(MySlaves[Cont].ProcessData.MyReceive.BitStart);
                    int Lunghezza = int.Parse(MySlaves[Cont].ProcessData.MyReceive.BitLength);
					if (Inizio + Lunghezza > Offset)
						Offset = Inizio+Lunghezza;
					if (Inizio < Step)
						Step = Inizio;
				}
			}
			RangeMax = Offset;
			RangeMin = Step;
		}
		/// <summary>
		/// Retrive the range of Output Variabili and force it.
		/// </summary>
		/// <param name="RangeMax">The range max.</param>
		/// <param name="RangeMin">The range min.</param>
		void GetRangeVarOutput(out int RangeMax, out int RangeMin)
		{
			// Same computation as GetRangeVarInput, but over the slaves' send entries. It feeds
			// the Outputs filter, ModifyXmlData and the cyclic range check at save.
			int Offset = -1;
			int Step = Int32.MaxValue;
			for (int Cont=0;Cont<MySlaves.Count;Cont++)
			{
				if (MySlaves[Cont].ProcessData.MySend != null)
				{
					int Inizio=int.Parse(MySlaves[Cont].ProcessData.MySend.BitStart);
					int Lunghezza = int.Parse(MySlaves[Cont].ProcessData.MySend.BitLength);
					if (Inizio + Lunghezza > Offset)
						Offset = Inizio+Lunghezza;
					if (Inizio < Step)
						Step = Inizio;
				}
			}
			RangeMax = Offset;
			RangeMin = Step;
		}


        /// <summary>
        /// Loads the CFG.
        /// </summary>
        /// <param name="Path">The path.</param>
        public void LoadXml(String Path)
        {
            // With no output path known yet, the loaded configuration counts as unsaved, so
            // closing asks for confirmation until a save sets a path.
            if (_settings.PathPxp == "")
                CfgSave = false;
            // Remembered because ModifyXmlData reopens this source file at save time to produce
            // the updated XML copy.
            _settings.LastPathXml = Path;
            // All previous state is dropped first, so a load that fails partway leaves only what
            // this file produced.
            ActualConfig.Nodes.Clear();
            this.IndexInit = 1;
            MyMaster = null;
            MySlaves.Clear();
            MyCyclicC = null;
            MyInputs = null;
            MyOutputs = null;
            try
            {
                
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(Path);

                // The master configuration object is parsed from the same document. It is shared
                // by MyMaster and the master page, so edits on that page reach AddMasterConfig.
                PxEthercatMasterCfgData cfg = new PxEthercatMasterCfgData();
                cfg.LoadFromXml(xDoc);

                // Must run before LoadSectionInitCmdMaster, which adds commands to MyMaster. If it
                // returns early, MyMaster stays null, the next step throws, and the catch below
                // reports the error.
                LoadSectionInfoMaster(Path, cfg);
                _masterPage.Data = cfg;

                LoadSectionInitCmdMaster(Path);
                // Slaves are loaded before Inputs and Outputs, because the variable filters read
                // each slave's process-data bit ranges.
                LoadSectionSlave(Path);
                LoadSectionCyclic(Path);
                LoadSectionInputs(Path);
                LoadSectionOutputs(Path);
                // The section with the larger Dimension is aligned first (on a tie, Outputs goes
                // first). Both calls advance the same ProgCount.
                if (MyInputs.Dimension > MyOutputs.Dimension)
                {
                    MyInputs.AllineateMemory("_Temp_Input_var_", ref ProgCount);
                    MyOutputs.AllineateMemory("_Temp_Output_var_", ref ProgCount);
                }
                else
                {
                    MyOutputs.AllineateMemory("_Temp_Output_var_", ref ProgCount);
                    MyInputs.AllineateMemory("_Temp_Input_var_", ref ProgCount);
                }

                // Copies the stored cycle time into the master configuration, so UpdateTAU can
                // push it into the slaves at save.
                MyMaster.Config.TAU = _settings.TAU;
                
            }
            catch (Exception ex)
            {
                // Every load error ends here, with message and stack trace. The objects built so
                // far stay in place and no exception reaches the caller.
                MessageBox.Show("ERROR FOUND:\n" + ex.Message + "\n\n" + ex.StackTrace,
                    "PxEtCatConfig", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Shows the empty page after every load, whether it succeeded or not, so no page keeps
            // data from the previous configuration.
            pxPager.CurrentPage = _nullPage;
        }

        /// <summary>
        /// Loads the input section
        /// </summary>
        /// <param name="PathXml">The path XML.</param>
        void LoadSectionInputs(String PathXml)
        {
            int Nr_Nodo, Id1, Id2, appo;
            // A new IOcs replaces any earlier one even when the section turns out to be missing or
            // empty.
            MyInputs = new IOcs(this, "Inputs", 13);
            XmlDocument xDoc = new XmlDocument();
            // Each section loader reopens and parses the file itself. The document parsed in
            // LoadXml is not shared.
            xDoc.Load(PathXml);

            XmlNodeList _processNodes = xDoc.GetElementsByTagName("ProcessImage");
            // GetElementsByTagName already returns only ProcessImage elements, so the first one
            // found (index 0) is used.
            Nr_Nodo = GetNameNode(_processNodes, "ProcessImage");
            XmlNodeList ListNode1 = _processNodes[Nr_Nodo].ChildNodes;
            if (Nr_Nodo == -1)
                return;

            // Search the Input section
            Nr_Nodo = GetNameNode(ListNode1, "Inputs");
            XmlNodeList ListNode = ListNode1[Nr_Nodo].ChildNodes;

            if (ListNode.Count == 0)
                return;

            // ByteSize is read from the Inputs element's own child, not computed from the
            // variables.
            MyInputs.ByteSize = GetKeyName(ListNode, "ByteSize");

            // Starts at int.MaxValue so the first Variable always lowers it. If the section has no
            // Variable it keeps that value.
            StartOffsetInput = int.MaxValue;
            //Get range var slaves
            GetRangeVarInput(out Id1, out Id2);
            for (int Cont = 0; Cont < ListNode.Count; Cont++)
            {
                if (ListNode[Cont].Name == "Variable")
                {
                    XmlNodeList ListNodeVariable = ListNode[Cont].ChildNodes;
                    int Offs = int.Parse(GetKeyName(ListNodeVariable, "BitOffs"));
                    // Integer division turns a bit offset into a byte offset: BitOffs 83 gives
                    // byte 10. The minimum is tracked for every Variable, including ones the range
                    // test below drops.
                    appo = Offs / 8;
                    if (appo < StartOffsetInput)
                        StartOffsetInput = appo;

                    int Length = int.Parse(GetKeyName(ListNodeVariable, "BitSize"));
                    // Only the variable's end bit is tested against the slave range. With a range
                    // of 80..104, a variable at 96 of size 8 ends at 104 and is kept. A variable
                    // at 72 of size 8 ends at 80 and is also kept, because its end equals the
                    // minimum.
                    if (Length + Offs <= Id1 && Length + Offs >= Id2)
                    {
                        VariableCs V = new VariableCs();
                        V.BitOffs = GetKeyName(ListNodeVariable, "BitOffs");
                        V.BitSize = GetKeyName(ListNodeVariable, "BitSize");
                        V.DataType = GetKeyName(ListNodeVariable, "DataType");
                        // Names are sanitised on load, so TestVar and the generated file see the
                        // cleaned form.
                        V.Name = PrendiNomeVar(GetKeyName(ListNodeVariable, "Name"));
                        // AddVar receives the lowest start bit first and the highest end bit
                        // second.
                        MyInputs.AddVar(V, Id2, Id1);
                    }
                }
            }
        }

        /// <summary>
        /// Prends the name of the var.
        /// </summary>
        /// <param name="Var">The var.</param>
        /// <returns></returns>
        String PrendiNomeVar(String Var)
        {
            // Spaces and dots become underscores, and parentheses and slashes are dropped. "Term 1
            // (Ch.A)" becomes "Term_1_Ch_A". Any other character is kept as it is.
            Var = Var.Replace(" ", "_");
            Var = Var.Replace("(", "");
            Var = Var.Replace(")", "");
            Var = Var.Replace("/", "");
            Var = Var.Replace(".", "_");
            return Var;
        }

        /// <summary>
        /// Loads the output section
        /// </summary>
        /// <param name="PathXml">The path XML.</param>
        void LoadSectionOutputs(String PathXml)
        {

            int Nr_Nodo, Id1, Id2, value;
            MyOutputs = new IOcs(this, "Outputs", 14);
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(PathXml);

            XmlNodeList _processImageNodes = xDoc.GetElementsByTagName("ProcessImage");
            Nr_Nodo = GetNameNode(_processImageNodes, "ProcessImage");
            XmlNodeList ListNode2 = _processImageNodes[Nr_Nodo].ChildNodes;
            if (Nr_Nodo == -1)
                return;
            //Search the Output section
            Nr_Nodo = GetNameNode(ListNode2, "Outputs");
            XmlNodeList ListNode = ListNode2[Nr_Nodo].ChildNodes;
            if (ListNode.Count == 0)
                return;
            MyOutputs.ByteSize = GetKeyName(ListNode, "ByteSize");
            //Get range var slaves
            StartOffsetOutput = int.MaxValue;
            // The out parameters are swapped compared with LoadSectionInputs. Here Id2 is the
            // highest end bit and Id1 the lowest start bit, and both the test and AddVar below
            // follow that order.
            GetRangeVarOutput(out Id2, out Id1);
            for (int Cont = 0; Cont < ListNode.Count; Cont++)
            {
                if (ListNode[Cont].Name == "Variable")
                {
                    XmlNodeList ListNodeVariable = ListNode[Cont].ChildNodes;
                    int Offs = int.Parse(GetKeyName(ListNodeVariable, "BitOffs"));
                    // Same byte-offset minimum as for inputs, kept in StartOffsetOutput for the
                    // cyclic offset calculation at save.
                    value = Offs / 8;
                    if (value < StartOffsetOutput)
                        StartOffsetOutput = value;

                    int Length = int.Parse(GetKeyName(ListNodeVariable, "BitSize"));
                    // End-bit test against the slaves' send range, with the same inclusive bounds
                    // as the Inputs filter.
                    if (Length + Offs <= Id2 && Length + Offs >= Id1)
                    {
                        VariableCs v = new VariableCs();
                        v.BitOffs = GetKeyName(ListNodeVariable, "BitOffs");
                        v.BitSize = GetKeyName(ListNodeVariable, "BitSize");
                        v.DataType = GetKeyName(ListNodeVariable, "DataType");
                        v.Name = PrendiNomeVar(GetKeyName(ListNodeVariable, "Name"));
                        // Same argument order as for inputs: lowest start bit, then highest end
                        // bit.
                        MyOutputs.AddVar(v, Id1, Id2);
                    }
                }

            }
        }

        /// <summary>
        /// Updates the variable names and other
        /// configuration data into source xml file.
        /// </summary>
        /// <param name="PathXmlSource"></param>
        /// <param name="PathXmlDest"></param>
        void ModifyXmlData(string PathXmlSource, String PathXmlDest)
        {
            int Nr_Nodo, Id1, Id2;
            XmlDocument inDoc = new XmlDocument();
            // Starts again from the original source file, so only names, DC shift times and master
            // configuration change. Everything else is copied through as loaded.
            inDoc.Load(PathXmlSource);

            XmlNodeList _processImageNodes = inDoc.GetElementsByTagName("ProcessImage");
            Nr_Nodo = GetNameNode(_processImageNodes, "ProcessImage");
            XmlNodeList ListNode2 = _processImageNodes[Nr_Nodo].ChildNodes;
            // Outputs are written before Inputs. A Variable outside the slaves' range keeps its
            // original name, matching the filter used when loading.
            if (Nr_Nodo >= 0)
            {
                //Search Outputs section
                Nr_Nodo = GetNameNode(ListNode2, "Outputs");
                
                XmlNodeList ListNode = ListNode2[Nr_Nodo].ChildNodes;
                if (ListNode.Count != 0)
                {
                    for (int Cont = 0; Cont < ListNode.Count; Cont++)
                    {
                        if (ListNode[Cont].Name == "Variable")
                        {
                            XmlNodeList ListNodeVariable = ListNode[Cont].ChildNodes;
                            int Offs = int.Parse(GetKeyName(ListNodeVariable, "BitOffs"));
                            int Length = int.Parse(GetKeyName(ListNodeVariable, "BitSize"));
                            // The range is recomputed for each variable and gives the same result
                            // every time, because the slaves do not change during the save.
                            GetRangeVarOutput(out Id2, out Id1);
                            if (Length + Offs <= Id2 && Length + Offs >= Id1)
                            {
                                Nr_Nodo = GetNameNode(ListNodeVariable, "Name");
                                if (Nr_Nodo != -1)
                                {
                                    // Variables are matched by bit offset. When no loaded variable
                                    // has that offset, the element keeps its existing Name text.
                                    int Index = MyOutputs.GetIndexByBitOffs(Offs);
                                    if (Index != -1)
                                    {
                                        ListNodeVariable[Nr_Nodo].InnerText = MyOutputs.Variable[Index].Name;
                                    }
                                }
                            }
                        }
                    }
                }

                //Search Inputs section 
                Nr_Nodo = GetNameNode(ListNode2, "Inputs");
                ListNode = ListNode2[Nr_Nodo].ChildNodes;
                if (ListNode.Count != 0)
                {
                    for (int Cont = 0; Cont < ListNode.Count; Cont++)
                    {
                        if (ListNode[Cont].Name == "Variable")
                        {
                            XmlNodeList ListNodeVariable = ListNode[Cont].ChildNodes;
                            int Offs = int.Parse(GetKeyName(ListNodeVariable, "BitOffs"));
                            int Length = int.Parse(GetKeyName(ListNodeVariable, "BitSize"));
                            // Id1 is the input maximum and Id2 the input minimum here, as in
                            // LoadSectionInputs.
                            GetRangeVarInput(out Id1, out Id2);
                            if (Length + Offs <= Id1 && Length + Offs >= Id2)
                            {
                                Nr_Nodo = GetNameNode(ListNodeVariable, "Name");
                                if (Nr_Nodo != -1)
                                {
                                    int Index = MyInputs.GetIndexByBitOffs(Offs);
                                    if (Index != -1)
                                    {
                                        ListNodeVariable[Nr_Nodo].InnerText = MyInputs.Variable[Index].Name;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Modify the DC parameters (ShiftTime)
            XmlNodeList _slaveNodes = inDoc.GetElementsByTagName("Slave");
            if (_slaveNodes.Count > 0)
            {
                for (int i = 0; i < _slaveNodes.Count; i++)
                {
                    XmlNode slave = _slaveNodes[i];

                    // Pairs the i-th Slave element with MySlaves[i]. This holds because both come
                    // from the same source file, in the same order.
                    Nr_Nodo = GetNameNode(slave.ChildNodes, "DC");
                    if (Nr_Nodo >= 0)
                    {
                        // Only the first ShiftTime child of the DC element is replaced, with the
                        // value currently held in that slave's DC object.
                        foreach (XmlNode dc_param in slave.ChildNodes[Nr_Nodo].ChildNodes)
                        {
                            if (String.Compare(dc_param.Name, "ShiftTime") == 0)
                            {
                                dc_param.InnerText = MySlaves[i].DC.ShiftTime;
                                break;
                            }
                        }
                    }

                }
            }

            // Add master configuration data
            AddMasterConfig(inDoc);

            // Writes to the destination path. If it equals the source path, the original file is
            // overwritten.
            inDoc.Save(PathXmlDest);
        }

        /// <summary>
        /// Adds the master config.
        /// </summary>
        /// <param name="doc">The document.</param>
        protected void AddMasterConfig(XmlDocument doc)
        {
            // A null or empty document is left untouched.
            if ((doc == null) || (doc.FirstChild == null))
                return;

            // adding configuration data if actual config is not empty.
            PxEthercatMasterCfgData cfg = _masterPage.Data as PxEthercatMasterCfgData;
            if (cfg != null)
            {
                // The master configuration object writes its own elements into the document.
                cfg.SaveToxml(doc);
            }
        }

		/// <summary>
		/// Loads the cyclic section
		/// </summary>
		/// <param name="PathXml">The path XML.</param>
		void LoadSectionCyclic(String PathXml)
		{

			int Nr_Nodo;
			// Recreated on every load, so frames from a previous file never remain.
			MyCyclicC=new CyclicCs(this);
			XmlDocument xDoc=new XmlDocument();
			xDoc.Load(PathXml);

            XmlNodeList _cyclicNodes = xDoc.GetElementsByTagName("Cyclic");
            
            Nr_Nodo = GetNameNode(_cyclicNodes, "Cyclic");
            XmlNodeList ListNode2=_cyclicNodes[Nr_Nodo].ChildNodes;
            //Search the Frame section
            Nr_Nodo=GetNameNode(ListNode2,"Frame");
			if (Nr_Nodo==-1)
                return;
			XmlNodeList ListNode=ListNode2[Nr_Nodo].ChildNodes;
			if (ListNode.Count==0)
                return;
			// Every child of Frame is treated as a command, whatever its element name. Missing
			// fields become empty strings through GetKeyName.
			for (int Cont=0;Cont<ListNode.Count;Cont++)
			{
				XmlNodeList ListNodeVariable=ListNode[Cont].ChildNodes;
				PxEthercatCmdCyclic Cyclic=new PxEthercatCmdCyclic();
				for (int Cont1=0;Cont1<ListNodeVariable.Count;Cont1++)
					if (ListNodeVariable[Cont1].Name=="State")
						Cyclic.AddState(ListNodeVariable[Cont1].InnerText);
				
				Cyclic.Addr=GetKeyName(ListNodeVariable, "Addr");
				Cyclic.Ado=GetKeyName(ListNodeVariable, "Ado");
				Cyclic.Adp=GetKeyName(ListNodeVariable, "Adp");
				Cyclic.Cmd=GetKeyName(ListNodeVariable, "Cmd");
				Cyclic.Cnt=GetKeyName(ListNodeVariable, "Cnt");
				Cyclic.Comment=GetKeyName(ListNodeVariable, "Comment");
				Cyclic.DataLength=GetKeyName(ListNodeVariable, "DataLength");
				// Offsets and length stay text here. InternalSaveCfg parses them at save, so bad
				// values fail only then.
				Cyclic.InputOffs=GetKeyName(ListNodeVariable, "InputOffs");
				Cyclic.OutputOffs=GetKeyName(ListNodeVariable, "OutputOffs");
				MyCyclicC.AddCyclicStru(Cyclic);
			}
		}

		/// <summary>
		/// Loads the slave section
		/// </summary>
		/// <param name="PathXml">The path XML.</param>
        void LoadSectionSlave(String PathXml)
        {

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(PathXml);

            XmlNodeList _slaveNodes = xDoc.GetElementsByTagName("Slave");

            // All slave objects are created before any section is read, so each later pass can
            // index MySlaves by position.
            for (Int32 i = 0; i < _slaveNodes.Count; i++)
            {
                MySlaves.Add(new SlaveCs(this));
            }

            for (int Cont = 0; Cont < _slaveNodes.Count; Cont++)
            {
                // Get child elements of the actual slave node.
                XmlNodeList _slaveChildren = _slaveNodes[Cont].ChildNodes;

                // A slave without Info keeps its object but gets no info added.
                int Nr_Nodo1 = GetNameNode(_slaveChildren, "Info");
                if (Nr_Nodo1 != -1)
                {
                    // Get the childes of the Info element of the slave.
                    XmlNodeList ListNode1 = _slaveChildren[Nr_Nodo1].ChildNodes;
                    InfoSlave MyInfo = new InfoSlave();
                    MyInfo.AutoIncAddr = GetKeyName(ListNode1, "AutoIncAddr");
                    MyInfo.Name = GetKeyName(ListNode1, "Name");
                    MyInfo.PhysAddr = GetKeyName(ListNode1, "PhysAddr");
                    MyInfo.Physics = GetKeyName(ListNode1, "Physics");
                    MyInfo.ProductCode = GetKeyName(ListNode1, "ProductCode");
                    MyInfo.RevisionNo = GetKeyName(ListNode1, "RevisionNo");
                    MyInfo.SerialNo = GetKeyName(ListNode1, "SerialNo");
                    MyInfo.VendorId = GetKeyName(ListNode1, "VendorId");
                    MySlaves[Cont].AddInfoSlave(MyInfo);
                }
            }

            // Parsing the PDO section
            // Each section goes under the tree node of its slave, found by the slave position, so a
            // slave without ProcessData, Mailbox or InitCmds leaves the others in place.
            for (int Cont = 0; Cont < _slaveNodes.Count; Cont++)
            {
                XmlNodeList _slaveChild = _slaveNodes[Cont].ChildNodes;

                int Nr_Nodo1 = GetNameNode(_slaveChild, "ProcessData");
                if (Nr_Nodo1 != -1)
                {
                    XmlNodeList ListNode1 = _slaveChild[Nr_Nodo1].ChildNodes;
                    ProcessDataSlave ProcessData = new ProcessDataSlave();
                    Nr_Nodo1 = GetNameNode(ListNode1, "Send");
                    if (Nr_Nodo1 != -1)
                    {
                        XmlNodeList ListNode2 = ListNode1[Nr_Nodo1].ChildNodes;
                        String BitStart = GetKeyName(ListNode2, "BitStart");
                        String BitLenght = GetKeyName(ListNode2, "BitLength");
                        // The same Send type holds both directions. The Recv entry below is stored
                        // with AddReceive, and that is what GetRangeVarInput reads.
                        Send MySend = new Send(BitStart, BitLenght);
                        ProcessData.AddSend(MySend);
                    }

                    Nr_Nodo1 = GetNameNode(ListNode1, "Recv");
                    if (Nr_Nodo1 != -1)
                    {
                        XmlNodeList ListNode2 = ListNode1[Nr_Nodo1].ChildNodes;
                        String BitStart = GetKeyName(ListNode2, "BitStart");
                        String BitLenght = GetKeyName(ListNode2, "BitLength");
                        Send MySend = new Send(BitStart, BitLenght);
                        ProcessData.AddReceive(MySend);
                    }
                    MySlaves[Cont].AddProcessData(ProcessData, Cont);
                }
            }

            // Loading the MailBox secions
            for (int Cont = 0; Cont < _slaveNodes.Count; Cont++)
            {
                XmlNodeList _slaveChild = _slaveNodes[Cont].ChildNodes;

                int Nr_Nodo1 = GetNameNode(_slaveChild, "Mailbox");
                if (Nr_Nodo1 != -1)
                {
                    XmlNodeList ListNode1 = _slaveChild[Nr_Nodo1].ChildNodes;
                    MailBoxs NewMail = new MailBoxs();
                    Nr_Nodo1 = GetNameNode(ListNode1, "Send");
                    if (Nr_Nodo1 != -1)
                    {
                        XmlNodeList ListNode2 = ListNode1[Nr_Nodo1].ChildNodes;
                        String Start = GetKeyName(ListNode2, "Start");
                        String Length = GetKeyName(ListNode2, "Length");
                        // Send mailboxes get a fixed poll value of "0". Only the receive side
                        // reads PollTime from the file.
                        String Poll = "0";
                        SendMailBox Send = new SendMailBox(Start, Length, Poll);
                        NewMail.AddSend(Send);
                    }
                    Nr_Nodo1 = GetNameNode(ListNode1, "Recv");
                    if (Nr_Nodo1 != -1)
                    {
                        XmlNodeList ListNode2 = ListNode1[Nr_Nodo1].ChildNodes;
                        String Start = GetKeyName(ListNode2, "Start");
                        String Length = GetKeyName(ListNode2, "Length");
                        String Poll = GetKeyName(ListNode2, "PollTime");
                        SendMailBox Send = new SendMailBox(Start, Length,Poll);
                        NewMail.AddReceive(Send);
                    }
                    NewMail.Protocol = GetKeyName(ListNode1, "Protocol");
                    // Any protocol other than CoE, or an empty value, gives a warning, but loading
                    // goes on. Only a CoE child is parsed for init commands.
                    if ((NewMail.Protocol != "CoE")&&(NewMail.Protocol!=""))
                        MessageBox.Show("Protocol not supported\n"+NewMail.Protocol,"PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                    Nr_Nodo1 = GetNameNode(ListNode1, "CoE");
                    if (Nr_Nodo1 != -1)
                    {
                        XmlNodeList ListNode2 = ListNode1[Nr_Nodo1].ChildNodes;
                        Nr_Nodo1 = GetNameNode(ListNode2, "InitCmds");
                        if (Nr_Nodo1 != -1)
                        {
                            XmlNodeList ListNode3 = ListNode2[Nr_Nodo1].ChildNodes;
                            // Every child of the CoE InitCmds element becomes one command, and all
                            // of its Transition elements are kept.
                            for (int Cont1 = 0; Cont1 < ListNode3.Count; Cont1++)
                            {
                                XmlNodeList ListNodeCmd = ListNode3[Cont1].ChildNodes;
                                InitCmdS InitCmd = new InitCmdS();
                                for (int Cont2 = 0; Cont2 < ListNodeCmd.Count; Cont2++)
                                {
                                    if (ListNodeCmd[Cont2].Name == "Transition")
                                        InitCmd.AddTransition(ListNodeCmd[Cont2].InnerText);
                                }
                                // Post-increment: this command takes the current number and the
                                // next command gets one more.
                                InitCmd.IndexInit = this.IndexInit++;
                                InitCmd.BeforeSlave = GetKeyName(ListNodeCmd, "BeforeSlave");
                                InitCmd.Requires = GetKeyName(ListNodeCmd, "Requires");
                                InitCmd.Ccs = GetKeyName(ListNodeCmd, "Ccs");
                                InitCmd.Cnt = GetKeyName(ListNodeCmd, "Cnt");
                                InitCmd.Comment = GetKeyName(ListNodeCmd, "Comment");
                                InitCmd.Data = GetKeyName(ListNodeCmd, "Data");
                                InitCmd.DataLength = GetKeyName(ListNodeCmd, "DataLength");
                                InitCmd.Index = GetKeyName(ListNodeCmd, "Index");
                                InitCmd.SubIndex = GetKeyName(ListNodeCmd, "SubIndex");
                                InitCmd.Timeout = GetKeyName(ListNodeCmd, "Timeout");
                                // GetKeyName returns the concatenated text of the Validate
                                // element. A Validate whose children are all empty is therefore
                                // skipped, just like a missing one.
                                if (GetKeyName(ListNodeCmd, "Validate") != string.Empty)
                                {
                                    int Nr_Nodo = GetNameNode(ListNodeCmd, "Validate");
                                    XmlNodeList ListNodeVal = ListNodeCmd[Nr_Nodo].ChildNodes;
                                    InitCmd.ValidateData = GetKeyName(ListNodeVal, "Data");
                                    InitCmd.ValidateDataMask = GetKeyName(ListNodeVal, "DataMask");
                                    InitCmd.ValidateTimeOut = GetKeyName(ListNodeVal, "Timeout");
                                }
                                NewMail.AddInitCmd(InitCmd);
                            }
                        }
                    }
                    // Only called when a Mailbox element exists, so a slave without one keeps a
                    // null MailBox. InternalSaveCfg checks for that.
                    MySlaves[Cont].AddMailBox(NewMail, Cont);
                }
            }


            // Loading InitCmds section
            for (int Cont = 0; Cont < _slaveNodes.Count; Cont++)
            {
                XmlNodeList _slaveChild = _slaveNodes[Cont].ChildNodes;

                int Nr_Nodo1 = GetNameNode(_slaveChild, "InitCmds");
                if (Nr_Nodo1 != -1)
                {
                    MySlaves[MySlaves.Count - 1].AddSectionInitCmds(Cont);

                    XmlNodeList ListNode1 = _slaveChild[Nr_Nodo1].ChildNodes;
                    // Collects this slave's commands as one group, which is stored on the slave
                    // after the loop.
                    InitCmdT InitSlave = new InitCmdT();
                    for (int Cont1 = 0; Cont1 < ListNode1.Count; Cont1++)
                    {
                        XmlNodeList ListNode2 = ListNode1[Cont1].ChildNodes;
                        InitCmd InitCmd = new InitCmd();
                        for (int Cont2 = 0; Cont2 < ListNode2.Count; Cont2++)
                        {
                            if (ListNode2[Cont2].Name == "Transition")
                                InitCmd.AddTransition(ListNode2[Cont2].InnerText);
                        }
                        // Continues the numbering after the master and mailbox commands.
                        InitCmd.IndexInit = this.IndexInit++;
                        InitCmd.Ado = GetKeyName(ListNode2, "Ado");
                        InitCmd.Adp = GetKeyName(ListNode2, "Adp");
                        InitCmd.Addr = GetKeyName(ListNode2, "Addr");
                        InitCmd.Cmd = GetKeyName(ListNode2, "Cmd");
                        InitCmd.Cnt = GetKeyName(ListNode2, "Cnt");
                        InitCmd.Ccs = GetKeyName(ListNode2, "Ccs");
                        InitCmd.Comment = GetKeyName(ListNode2, "Comment");
                        InitCmd.Data = GetKeyName(ListNode2, "Data");
                        InitCmd.DataLength = GetKeyName(ListNode2, "DataLength");
                        InitCmd.Requires = GetKeyName(ListNode2, "Requires");
                        InitCmd.BeforeSlave = GetKeyName(ListNode2, "BeforeSlave");
                        InitCmd.Retries = GetKeyName(ListNode2, "Retries");
                        // Same Validate rule as for mailbox commands: empty text means no
                        // validation data is read.
                        if (GetKeyName(ListNode2, "Validate") != string.Empty)
                        {
                            Int32 Nr_Nodo = GetNameNode(ListNode2, "Validate");
                            XmlNodeList ListNodeVal = ListNode2[Nr_Nodo].ChildNodes;
                            InitCmd.ValidateData = GetKeyName(ListNodeVal, "Data");
                            InitCmd.ValidateDataMask = GetKeyName(ListNodeVal, "DataMask");
                            InitCmd.ValidateTimeOut = GetKeyName(ListNodeVal, "Timeout");
                        }
                        InitSlave.InitCmdSlave.Add(InitCmd);
                        MySlaves[(MySlaves.Count - 1)].AddInitCmd(InitCmd, Cont, Cont1);
                    }
                    MySlaves[Cont].AddStruInitCmd(InitSlave);
                }
            }

            // Fetches the Slave elements again from the same document. The list and its order are
            // the same as before.
            _slaveNodes = xDoc.GetElementsByTagName("Slave");
            for (int i = 0; i < _slaveNodes.Count; i++)
            {
                // --------- Loading the DC section ---------            
                int id = GetNameNode(_slaveNodes[i].ChildNodes, "DC");
                if (id != -1)
                {
                    XmlNodeList ListNode1 = _slaveNodes[i].ChildNodes[id].ChildNodes;
                    // A DC element becomes one DCcs holding its four fields as text. UpdateTAU
                    // later overwrites CycleTime0 and ModifyXmlData writes ShiftTime back.
                    DCcs dc = new DCcs();
                    dc.CycleTime0 = GetKeyName(ListNode1, "CycleTime0");
                    dc.CycleTime1 = GetKeyName(ListNode1, "CycleTime1");
                    dc.ReferenceClock = GetKeyName(ListNode1, "ReferenceClock");
                    dc.ShiftTime = GetKeyName(ListNode1, "ShiftTime");
                    MySlaves[i].AddDC(dc, i);
                }
            }     
        }


        /// <summary>
        /// Loads the section initialize COMD master.
        /// </summary>
        /// <param name="PathXml">The path XML.</param>
        void LoadSectionInitCmdMaster(String PathXml)
        {
            int Nr_Nodo, Nr_Nodo1;
            XmlDocument xDoc = new XmlDocument();

            xDoc.Load(PathXml);

            XmlNodeList _masterNodes = xDoc.GetElementsByTagName("Master");
            // Uses the first Master element. A missing InitCmds element, or one with no children,
            // leaves the master without init commands.
            Nr_Nodo = GetNameNode(_masterNodes, "Master");
            XmlNodeList ListNode2 = _masterNodes[Nr_Nodo].ChildNodes;
            Nr_Nodo = GetNameNode(ListNode2, "InitCmds");
            if (Nr_Nodo == -1)
                return;
            XmlNodeList ListNodeData = ListNode2[Nr_Nodo].ChildNodes;
            if (ListNodeData.Count == 0)
                return;

            for (int Cont = 0; Cont < ListNodeData.Count; Cont++)
            {
                XmlNodeList ListNode = ListNodeData[Cont].ChildNodes;
                InitCmd NewCmd = new InitCmd();
                for (int Cont2 = 0; Cont2 < ListNode.Count; Cont2++)
                {
                    if (ListNode[Cont2].Name == "Transition")
                        NewCmd.AddTransition(ListNode[Cont2].InnerText);
                }

                // These are the first commands read after LoadXml resets the counter, so they
                // start at 1.
                NewCmd.IndexInit = this.IndexInit++;
                NewCmd.Ado = GetKeyName(ListNode, "Ado");
                NewCmd.Adp = GetKeyName(ListNode, "Adp");
                NewCmd.Addr = GetKeyName(ListNode, "Addr");
                NewCmd.BeforeSlave = GetKeyName(ListNode, "BeforeSlave");
                NewCmd.Cmd = GetKeyName(ListNode, "Cmd");
                NewCmd.Cnt = GetKeyName(ListNode, "Cnt");
                NewCmd.Ccs = GetKeyName(ListNode, "Ccs");
                NewCmd.Comment = GetKeyName(ListNode, "Comment");
                NewCmd.Data = GetKeyName(ListNode, "Data");
                NewCmd.DataLength = GetKeyName(ListNode, "DataLength");
                NewCmd.Requires = GetKeyName(ListNode, "Requires");
                NewCmd.Retries = GetKeyName(ListNode, "Retries");
                if (GetKeyName(ListNode, "Validate") != String.Empty)
                {
                    Nr_Nodo1 = GetNameNode(ListNode, "Validate");
                    XmlNodeList ListNodeVal = ListNode[Nr_Nodo1].ChildNodes;
                    NewCmd.ValidateData = GetKeyName(ListNodeVal, "Data");
                    NewCmd.ValidateDataMask = GetKeyName(ListNodeVal, "DataMask");
                    NewCmd.ValidateTimeOut = GetKeyName(ListNodeVal, "Timeout");
                }
                // Needs MyMaster from LoadSectionInfoMaster. If that step ended early, this throws
                // and LoadXml's catch reports it.
                this.MyMaster.AddInitCmd(NewCmd);
            }
        }
		/// <summary>
		/// Loads the section info master
		/// </summary>
		/// <param name="PathXml">The path XML.</param>
		void LoadSectionInfoMaster(String PathXml, PxEthercatMasterCfgData cfg)
		{
			int Nr_Nodo,Nr_Nodo1;
			XmlDocument xDoc=new XmlDocument();
            xDoc.Load(PathXml);
            
			XmlNodeList _masterNodes = xDoc.GetElementsByTagName("Master");
			Nr_Nodo=GetNameNode(_masterNodes,"Master");
			// A missing Master or Info section, or a wrong EtherType, closes the host form after
			// the message. This assumes the top-level control is a Form.
			if (Nr_Nodo==-1)
			{
				MessageBox.Show("Master Section not found....\nImpossible to continue","PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
				((Form)TopLevelControl).Close();
				return;
			}
			XmlNodeList ListNode2=_masterNodes[Nr_Nodo].ChildNodes;
			Nr_Nodo1=GetNameNode(ListNode2,"Info");
			if (Nr_Nodo1==-1)
			{
				MessageBox.Show("Master-Info section not found....\nImpossible to continue.","PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
				((Form)TopLevelControl).Close();
				return;
			}
            // Lettura della sezione Info
			XmlNodeList ListNode1=ListNode2[Nr_Nodo1].ChildNodes;
			String Name=GetKeyName(ListNode1,"Name");
			String Dest=GetKeyName(ListNode1,"Destination");
			String Source=GetKeyName(ListNode1,"Source");
			String type=GetKeyName(ListNode1,"EtherType");
			// The value must equal the literal string exactly. Case and any extra characters
			// count, so "A488" fails.
			if (type!="a488")
			{
				MessageBox.Show("Master-EtherType Section error\nImpossible to continue.","PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
				((Form)TopLevelControl).Close();
				return;
			}
			// MyMaster shares the cfg object that LoadXml also gives to the master page, so both
			// see the same edits.
			this.MyMaster=new MasterCs(this,cfg);

			this.MyMaster.AddInfo(Dest,Source,type,Name);

        }


        /// <summary>
        /// Gets the name of the key.
        /// </summary>
        /// <param name="Nodes">The nodes.</param>
        /// <param name="Key">The key.</param>
        /// <returns></returns>
        string GetKeyName(XmlNodeList Nodes, String Key)
        {
            // Returns the text of the first child with that name. Missing and empty elements both
            // give String.Empty and cannot be told apart.
            for (int Cont = 0; Cont < Nodes.Count; Cont++)
            {
                if (Nodes[Cont].Name == Key)
                {
                    return Nodes[Cont].InnerText;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Gets the name of the node.
        /// </summary>
        /// <param name="Nodes">The nodes.</param>
        /// <param name="Field">The field.</param>
        /// <returns></returns>
        int GetNameNode(XmlNodeList Nodes, String Field)
        {
            // Returns the index of the first node with that name, or -1. Callers index the list
            // with the result.
            for (int Cont = 0; Cont < Nodes.Count; Cont++)
            {
                if (Nodes[Cont].Name == Field)
                    return Cont;
            }
            return -1;
        }

        void ActualConfig_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
        }

		/// <summary>
		/// Removes the extension
		/// </summary>
		/// <param name="Path">The path.</param>
		/// <returns></returns>
		public string RemoveExtension(String Path)
		{
			// Scans backwards for the last dot and cuts from there to the end. Index 0 is never
			// tested, so ".xml" comes back unchanged. A dot in a folder name counts too:
			// "C:\a.b\plant" becomes "C:\a".
			for (int Cont=Path.Length-1;Cont>0;Cont--)
			{
				if (Path[Cont]=='.')
				{
					Path=Path.Remove(Cont);
					return Path;
				}
			}
			return Path;
		}

		/// <summary>
		/// Tests the Variables names
		/// </summary>
		/// <returns></returns>
		bool TestVar()
		{
			// ListVar collects output names already checked and ListVar1 input names. The first
			// empty or duplicate name shows a message with 1-based positions and stops the check.
			IList<String> ListVar = new List<String>();
			IList<String> ListVar1=new List<String>();
			for (int Cont=0;Cont<this.MyOutputs.Variable.Count;Cont++)
			{
				if (this.MyOutputs.Variable[Cont].Name=="")
				{
					MessageBox.Show("The Output Variable ["+(Cont+1).ToString()+"] do not has a correct name..","PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}

				for (int Cont1=0;Cont1<ListVar.Count;Cont1++)
				{
					if (ListVar[Cont1]==this.MyOutputs.Variable[Cont].Name)
					{
						MessageBox.Show("The Output Variable ["+(Cont+1).ToString()+"]\nHas the Name ("+ListVar[Cont1]+") Duplicated with Output N."+(Cont1+1).ToString() ,"PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return false;
					}
				}
				// Output names are also compared with every input name. Inputs are then checked
				// only among themselves, because this loop already covered the cross pairs.
				for (int Cont1=0;Cont1<this.MyInputs.Variable.Count;Cont1++)
				{
					if (this.MyInputs.Variable[Cont1].Name==this.MyOutputs.Variable[Cont].Name)
					{
						MessageBox.Show("The Output Variable ["+(Cont+1).ToString()+"]\nHas the Name ("+this.MyOutputs.Variable[Cont].Name+") Duplicated with Input N."+(Cont1+1).ToString() ,"PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return false;
					}
				}
				ListVar.Add(this.MyOutputs.Variable[Cont].Name);
			}

			for (int Cont=0;Cont<this.MyInputs.Variable.Count;Cont++)
			{
				if (this.MyInputs.Variable[Cont].Name=="")
				{
					MessageBox.Show("The Input Variable ["+(Cont+1).ToString()+"] do not has a correct name..","PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
				for (int Cont1=0;Cont1<ListVar1.Count;Cont1++)
				{
					if (ListVar1[Cont1]==this.MyInputs.Variable[Cont].Name)
					{
						MessageBox.Show("The Input Variable ["+(Cont+1).ToString()+"]\nHas the Name  ("+ListVar1[Cont1]+")  Duplicated with Input N."+(Cont1+1).ToString() ,"PxEtCatConfig",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return false;
					}
				}
				ListVar1.Add(this.MyInputs.Variable[Cont].Name);
			}		
			return true;
		}

        /// <summary>
        /// Internals the save CFG.
        /// </summary>   
        public void InternalSaveCfg()
        {
            // Applies pending edits of the visible page first, so they are included in the saved
            // files.
            if (pxPager.CurrentPage != null)
            {
                pxPager.CurrentPage.ApplyChanges();
            }

            // Nothing loaded means nothing to save. It returns silently, and CfgSave stays as it
            // is.
            if (ActualConfig.Nodes.Count == 0)
                return;

            if (!TestVar())
                return;

            if (String.IsNullOrEmpty(_settings.PathPxp))
            {
                SaveFile.Filter = "File XML (*.xml)|*.xml";
                SaveFile.Title = "Save the XML configuration";
                if (SaveFile.ShowDialog() != DialogResult.OK)
                    return;
                // The extension is removed because ".PxE" and ".xml" are added later.
                // "D:\out\plant.xml" gives "D:\out\plant.PxE" and "D:\out\plant.xml".
                _settings.PathPxp = RemoveExtension(SaveFile.FileName);
            }

            try
            {
                // Update external TAU time.
                UpdateTAU();

                // Initialization of cyclic slaves commands.
                EcSlaves Ss = new EcSlaves();
                Ss.GeneraSlave(MySlaves);

                ECInitCmd Ic = new ECInitCmd();
                // Commands are fed in this order: master commands, then each slave's mailbox
                // commands with its position, then each slave's init command groups.
                Ic.GeneraCmd(MyMaster.GetInitCmd);
                for (int Cont = 0; Cont < MySlaves.Count; Cont++)
                {
                    // A plain I/O slave has no mailbox and so no mailbox commands.
                    if (MySlaves[Cont].MailBox != null)
                        Ic.GeneraCmdMailBox(MySlaves[Cont].MailBox.InitCmd, Cont);
                }
                for (int Cont = 0; Cont < MySlaves.Count; Cont++)
                    for (int Cont1 = 0; Cont1 < MySlaves[Cont].InitCmd.Count; Cont1++)
                    {
                        Ic.GeneraCmd(MySlaves[Cont].InitCmd[Cont1].InitCmdSlave);
                    }
                // Called only after every command has been added.
                Ic.GeneraFileInit();

                // Now the variables.
                IoVar IoVars = new IoVar(MyInputs, MyOutputs);
                String Es = "";
                String CodeInit = "";
                int Id1, Id2, Id3, Id4, OffsetMin, OffsetMax, a, b;
                String Output;

                // Id1 and Id2 are the output maximum and minimum, Id3 and Id4 the input maximum
                // and minimum. OffsetMin and OffsetMax span both ranges in bits: outputs 80..112
                // and inputs 96..160 give 80..160.
                GetRangeVarOutput(out Id1, out Id2);
                GetRangeVarInput(out Id3, out Id4);
                if (Id2 < Id4)
                    OffsetMin = Id2;
                else
                    OffsetMin = Id4;
                if (Id1 > Id3)
                    OffsetMax = Id1;
                else
                    OffsetMax = Id3;
                // a and b are the byte lengths of each section counted from its first offset, or 0
                // when the section has no dimension.
                if (MyInputs.Dimension <= 0)
                    a = 0;
                else
                    a = MyInputs.Dimension - MyInputs.OffsFirst;

                if (MyOutputs.Dimension <= 0)
                    b = 0;
                else
                    b = MyOutputs.Dimension - MyOutputs.OffsFirst;

                for (int Cont = 0; Cont < MyCyclicC.Cyclic.Count; Cont++)
                {
                    // Ingresso
                    int Start = Int32.Parse(MyCyclicC.Cyclic[Cont].InputOffs) + 10;
                    int StartConv = Start - StartOffsetInput;

                    Start = Start * 8;
                    int Workin_offret = Int32.Parse(MyCyclicC.Cyclic[Cont].DataLength) * 8;
                    if ((Start >= OffsetMin) && (Start + Workin_offret <= OffsetMax))
                    {
                        // uscita
                        Start = Int32.Parse(MyCyclicC.Cyclic[Cont].OutputOffs) + 10;
                        int StartConv1 = Start - StartOffsetOutput;
                        Start = Start * 8;
                        // A frame is emitted only when both its input and output spans fall inside
                        // the combined bit range. Frames outside it produce no code.
                        if ((Start >= OffsetMin) && (Start + Workin_offret <= OffsetMax))
                        {
                            // A negative result means the frame reaches past the end of the
                            // section. With b 4, StartConv1 0 and DataLength 6, OffsOut is -2, and
                            // _AddOut is called with 0 and 1.
                            int OffsOut = b - StartConv1 - Int32.Parse(MyCyclicC.Cyclic[Cont].DataLength);
                            int OffsIn = a - StartConv - Int32.Parse(MyCyclicC.Cyclic[Cont].DataLength);
                            // A section with no dimension always uses offset 0 and never gets
                            // padding.
                            if (a == 0)
                                OffsIn = 0;
                            if (b == 0)
                                OffsOut = 0;
                            if (OffsIn < 0)
                            {
                                int Missing = Math.Abs(OffsIn);
                                for (int Cont1 = 0; Cont1 < Missing; Cont1++)
                                    IoVars._AddInput(Cont1);
                            }
                            if (OffsOut < 0)
                            {
                                int Missing = Math.Abs(OffsOut);
                                for (int Cont1 = 0; Cont1 < Missing; Cont1++)
                                    IoVars._AddOut(Cont1);
                            }

                            // Emits
                            // ec_process_data(Cmd,Addr,DataLength,PuntOut+OffsIn,PuntInput+OffsOut,Cnt)
                            // in exactly this argument order, with each call starting on a new
                            // line.
                            Output = "\r\nec_process_data(";
                            Output += MyCyclicC.Cyclic[Cont].Cmd + ",";
                            Output += MyCyclicC.Cyclic[Cont].Addr + ",";
                            Output += MyCyclicC.Cyclic[Cont].DataLength + ",";
                            Output += IoVars.PuntOut + "+" + OffsIn.ToString() + ",";
                            Output += IoVars.PuntInput + "+" + OffsOut.ToString() + ",";
                            Output += MyCyclicC.Cyclic[Cont].Cnt + ")";
                            Es += Output;
                        }
                    }
                }
                // If no frame passed the range checks, this exception goes to the catch below and
                // no file is written.
                if (Es == "")
                    throw new Exception("Section Cyclic NO CODE FOUND.");

                // Runtime COMD generation

                if (MyMaster.Config != null)
                {
                    // The init block is written only when at least one of the two settings differs
                    // from its default.
                    if (!MyMaster.Config.UseDefaultRepetitionsData || !MyMaster.Config.AutoDCSync)
                    {
                        CodeInit += "\r\n#CODE INIT TASK#";

                        if (!MyMaster.Config.UseDefaultRepetitionsData)
                        {
                            CodeInit += "\r\nsystem_utility(201,";
                            // PDBeforeSafeOp is written as 1, anything else as 0.
                            CodeInit += (!MyMaster.Config.PDBeforeSafeOp) ? "0," : "1,";
                            CodeInit += MyMaster.Config.NumRepetitions.ToString() + ",";
                            CodeInit += MyMaster.Config.RepetitionTime + ")";

                        }

                        if (!MyMaster.Config.AutoDCSync)
                        {
                            // Bit 0 is set by DCSyncEnabled and bit 1 by AutosetDCTime, so both
                            // together give 3.
                            int DcParam = 0;
                            if (MyMaster.Config.DCSyncEnabled)
                                DcParam = DcParam | 0x01;
                            if (MyMaster.Config.AutosetDCTime)
                                DcParam = DcParam | 0x02;
                            CodeInit += "\r\nsystem_utility(202,";
                            CodeInit += DcParam.ToString()+",";
                            // The shift time is inserted as text inside the expression
                            // TAUMICRO*<ShiftTime>*1000. It is not evaluated here.
                            CodeInit += "TAUMICRO*" + MyMaster.Config.ShiftTime + "*1000,";
                            CodeInit += "0)";
                        }

                        CodeInit += "\r\n#END CODE INIT TASK#";
                    }
                }

                // File layout: slave text, init command text, input variables, output variables,
                // the combined dimension, the CODE block, then the optional init block.
                String CodeFinal = Ss.GetCfg + Ic.GetCfg;

                CodeFinal += "#VAR_INPUT#\r\n";
                for (int Cont = 0; Cont < IoVars.GetVarInput.Count; Cont++)
                {
                    CodeFinal += IoVars.GetVarInput[Cont] + "\r\n";
                }
                CodeFinal += "#ENDVAR_INPUT#\r\n";

                CodeFinal += "#VAR_OUTPUT#\r\n";
                for (int Cont = 0; Cont < IoVars.GetVarOut.Count; Cont++)
                {
                    CodeFinal += IoVars.GetVarOut[Cont] + "\r\n";
                }
                CodeFinal += "#ENDVAR_OUTPUT#\r\n";

                CodeFinal += "#DIMENSION#\r\n";
                CodeFinal += ((this.MyInputs.Dimension + this.MyOutputs.Dimension).ToString() + "\r\n");
                CodeFinal += "#END_DIMENSION#\r\n";
                CodeFinal += "#CODE#" + Es + "\r\n#ENDCODE#";
                if (!String.IsNullOrEmpty(CodeInit))
                {
                    CodeFinal += CodeInit;
                }
                // End runtime generation
                CodeFinal += "\r\n";

                // take the path o the output file
                if (String.IsNullOrEmpty(_settings.PxpName))
                {
                    // With no name set, PathPxp is the output path without extension. Otherwise it
                    // is the folder and PxpName is the file name.
                    PxeFile = _settings.PathPxp + ".PxE";
                }
                else
                {
                    PxeFile = Path.Combine(_settings.PathPxp, _settings.PxpName) + ".PxE";
                }
                // Overwrites any existing file at that path.
                File.WriteAllText(PxeFile, CodeFinal);

                if (String.IsNullOrEmpty(_settings.PxpName))
                {
                    SourceFile = _settings.PathPxp + ".xml";
                }
                else
                {
                    SourceFile = Path.Combine(_settings.PathPxp, _settings.PxpName) + ".xml";
                }

                // The source is the last loaded file. The destination follows the same path rule
                // as the .PxE file.
                ModifyXmlData(_settings.LastPathXml, SourceFile);
                if (ShowSaveMessage)
                {
                    MessageBox.Show("Configuration Saved" + "\n" +
                        "File PxE : " + PxeFile + "\n" +
                        "File Xml : " + SourceFile,
                        "PxEtCatConfig", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Marked saved only after both files have been written.
                CfgSave = true;
            }
            catch (Exception ex)
            {
                // Any failure leaves CfgSave unchanged. Files written before the failure stay on
                // disk.
                MessageBox.Show("ERROR FOUND:\n" + ex.Message + "\n\n" + ex.StackTrace,
                    "PxEtCatConfig", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

        }

		/// <summary>
		/// Closes the main window
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
		public void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks only while there are unsaved changes. Answering No cancels the close.
            if (!CfgSave)
            {
                if (MessageBox.Show("Configuration not saved..\nDo you want exit from application???", "PxEtCatConfig",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    e.Cancel = true;
                }
                return;
            }

        }

        protected void ActualConfig_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Writes back the edits made for the node being left, before the editor switches to a
            // new one.
            if (_prevNode != null)
            {
                UpdateNodeData(_prevNode);
            }
        }

        private void ActualConfig_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Cleared first, so every early return below leaves no node pending write-back except
            // the ones set on purpose.
            _prevNode = null;
            if (e.Node == null)
            {
                pxPager.CurrentPage = _nullPage;
                return;
            }

            _prevNode = e.Node;
            Object tag = e.Node.Tag;
            // A node without a tag uses its parent's tag, and the parent becomes the node whose
            // edits are written back.
            if (tag == null)
            {
                if (e.Node.Parent == null)
                {
                    pxPager.CurrentPage = _nullPage;
                    return;
                }
                tag = e.Node.Parent.Tag;
                _prevNode = e.Node.Parent;
            }

            if (tag == null)
            {
                pxPager.CurrentPage = _nullPage;
                _prevNode = null;
                return;
            }            

            // The page is chosen by the tag's runtime type. A tag of any other type leaves the
            // current page and _prevNode as they were.
            if (tag is VariableCs)
            {
                _varPage.Data = tag;
                pxPager.CurrentPage = _varPage;
                return;
            }

            if (tag is DCcs)
            {
                _dcPage.Data = tag;
                pxPager.CurrentPage = _dcPage;
                return;
            }

            if (tag is PxEthercatMasterCfgData)
            {
                _masterPage.Data = tag;
                pxPager.CurrentPage = _masterPage;
                return;
            }

            // Both init command types share one editor page.
            if (tag is InitCmd || tag is InitCmdS)
            {
                _initCmdPage.Data = tag;
                pxPager.CurrentPage = _initCmdPage;
                return;
            }

        }

        /// <summary>
        /// Updates the node data.
        /// </summary>
        void UpdateNodeData(TreeNode tn)
        {
            // Applies the page's edits to its data object before the tree node text is refreshed
            // from it.
            if (pxPager.CurrentPage != null)
                pxPager.CurrentPage.ApplyChanges();

            TreeNode node = tn;
            // A leaf is resolved to its parent, which is the node that AfterSelect treats as
            // owning the tag.
            if (tn.Nodes.Count <= 0)
            {
                node = tn.Parent;
            }

            if (node == null)
                return;

            if (node.Tag is VariableCs)
            {
                VariableCs var = node.Tag as VariableCs;
                // Decides which section owns the variable by list membership. Anything not found
                // in Inputs is handed to Outputs.
                if (MyInputs.Variable.Contains(var))
                {
                    MyInputs.UpdateNodeData(node);
                }
                else
                {
                    MyOutputs.UpdateNodeData(node);
                }
                // Refreshing a variable or DC node marks the configuration unsaved. Other tag
                // types do not change CfgSave.
                CfgSave = false;
                return;
            }

            if (node.Tag is DCcs)
            {
                DCcs dc = node.Tag as DCcs;
                // Finds the slave that owns this DC object by reference and refreshes only that
                // slave's node.
                foreach (SlaveCs slave in MySlaves)
                {
                    if (slave.DC == dc)
                    {
                        slave.UpdateDCNode(node);
                        break;
                    }
                }
                CfgSave= false;
                return;
            }
        }

        void UpdateTAU()
        {
            // A zero or negative cycle time leaves all slave data unchanged.
            if (MyMaster.Config.TAU <= 0)
                return;

            // Scaled by one million and truncated: a TAU of 0.002 gives 2000, stored once as
            // decimal text and once as hex text.
            Int32 value = (Int32)(MyMaster.Config.TAU * 1000000);
            String dec = value.ToString();
            String hex = DataConverter.Int64ToHexString(value);

            if (MySlaves.Count > 0)
            {
                foreach (SlaveCs slave in MySlaves)
                {
                    if (slave.InitCmd.Count > 0)
                    {
                        bool found = false;
                        foreach (InitCmdT initsCmds in slave.InitCmd)
                        {
                            foreach (InitCmd cmd in initsCmds.InitCmdSlave)
                            {
                                // Writing to Sync0 Cycle Time Register
                                // this guarantee us all slaves are aligned
                                if (cmd.Cmd == "5" && cmd.Ado == "2464")
                                {
                                    cmd.Data = hex;
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                break;
                        }
                    }
                    if (slave.DC != null)
                    {
                        // Every slave with a DC section gets the decimal value, whether or not it
                        // had a matching init command.
                        slave.DC.CycleTime0 = dec;
                    }
                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-created controls. ActualConfig holds the configuration tree and pxPager shows
        /// the editor pages.
        /// </summary>
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.TreeView ActualConfig;
        internal System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.OpenFileDialog OpenXml;
        private System.Windows.Forms.SaveFileDialog SaveFile;
        private System.Windows.Forms.ToolTip toolTip2;
        private PxPager pxPager;
        private System.Windows.Forms.SplitContainer splitContainer;

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                // Disposes the designer container, which owns the image list and tooltip created
                // with it.
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainCtrl));
            this.ActualConfig = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.OpenXml = new System.Windows.Forms.OpenFileDialog();
            this.SaveFile = new System.Windows.Forms.SaveFileDialog();
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.pxPager = new PxEtCatConfig.PxPager();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // ActualConfig
            // 
            this.ActualConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ActualConfig.HideSelection = false;
            this.ActualConfig.ImageIndex = 0;
            this.ActualConfig.ImageList = this.imageList1;
            this.ActualConfig.Location = new System.Drawing.Point(0, 0);
            this.ActualConfig.Name = "ActualConfig";
            this.ActualConfig.SelectedImageIndex = 1;
            this.ActualConfig.Size = new System.Drawing.Size(194, 576);
            this.ActualConfig.TabIndex = 1;
            this.ActualConfig.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.ActualConfig_BeforeSelect);
            this.ActualConfig.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ActualConfig_AfterSelect);
            this.ActualConfig.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.ActualConfig_NodeMouseDoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Master.png");
            this.imageList1.Images.SetKeyName(1, "Slave.png");
            this.imageList1.Images.SetKeyName(2, "info.png");
            this.imageList1.Images.SetKeyName(3, "InitCmds.png");
            this.imageList1.Images.SetKeyName(4, "Data.png");
            this.imageList1.Images.SetKeyName(5, "InitCmd.png");
            this.imageList1.Images.SetKeyName(6, "MailBox.png");
            this.imageList1.Images.SetKeyName(7, "Send.png");
            this.imageList1.Images.SetKeyName(8, "Receive.png");
            this.imageList1.Images.SetKeyName(9, "Protocol.png");
            this.imageList1.Images.SetKeyName(10, "ProcessData.png");
            this.imageList1.Images.SetKeyName(11, "Cyclic.png");
            this.imageList1.Images.SetKeyName(12, "Command.png");
            this.imageList1.Images.SetKeyName(13, "Inputs.png");
            this.imageList1.Images.SetKeyName(14, "Outputs.png");
            this.imageList1.Images.SetKeyName(15, "Variable.png");
            this.imageList1.Images.SetKeyName(16, "Data_edit.png");
            this.imageList1.Images.SetKeyName(17, "Dc.png");
            // 
            // OpenXml
            // 
            this.OpenXml.FileName = "*.xml";
            // 
            // toolTip2
            // 
            this.toolTip2.IsBalloon = true;
            this.toolTip2.ShowAlways = true;
            this.toolTip2.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip2.ToolTipTitle = "Informazioni Su";
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.ActualConfig);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.pxPager);
            this.splitContainer.Size = new System.Drawing.Size(571, 576);
            this.splitContainer.SplitterDistance = 194;
            this.splitContainer.TabIndex = 6;
            // 
            // pxPager
            // 
            this.pxPager.ApplyDataOnChange = true;
            this.pxPager.CurrentPage = null;
            this.pxPager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pxPager.Location = new System.Drawing.Point(0, 0);
            this.pxPager.Name = "pxPager";
            this.pxPager.Size = new System.Drawing.Size(373, 576);
            this.pxPager.TabIndex = 5;
            // 
            // MainCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.splitContainer);
            this.Name = "MainCtrl";
            this.Size = new System.Drawing.Size(571, 576);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion
	}
}
