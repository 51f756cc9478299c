/*
 * Tracks on/off states of digital inputs and outputs held as bit fields in device variables. A
 * PxIOData describes one variable, addressed by VarAddr when it is positive and otherwise by name,
 * and maps bit indexes to named PxIOState objects; PxIODataCollection groups them and
 * PxIOStatusManager loads and saves their XML definitions. Polling runs manager, then collection,
 * then each PxIOData, and each level raises its own StateUpdated event when something changed. The
 * provider reaches the items only when Provider is assigned, so it must be set after
 * LoadDefinitions for loaded items to read or write.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Velrazo.Core.Services.Log;

namespace Velrazo.Core.NGManagers
{
    #region PxIOState
    /// <summary>
    /// One named bit of an IO variable; Index is the bit position that ReadStates and UpdateState
    /// use.
    /// </summary>
    public class PxIOState
	{
        private int _index;
        private bool _on;
        private string _text = string.Empty;
        #region Properties
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool On
        {
            get
            {
                return _on;
            }
            set
            {
                if (_on == value)
                {
                    return;
                }

                _on = value;
            }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        #endregion
	}
    #endregion

    #region StatesDictionary
	public class PxStatesDictionary : Dictionary<int, PxIOState>
	{
	}
	#endregion

    #region PxIOData
    public class PxIOData
    {
        public enum IOType
        {
            Input = 0,
            Output = 1
        }

        /// <summary>
        /// Let ReadStates report a change only when the raw value differs from the previous read;
        /// the first read always counts as a change.
        /// </summary>
        private ulong _lastBits = 0;
        private bool _firstTime = true;
        /// <summary>
        /// When false, UpdateState ignores every request; reading is unaffected.
        /// </summary>
        private bool _setStatesEnabled = true;
        private string _varName = string.Empty;
        private int _varAddr = 0;
        private IOType _varType = IOType.Input;

        private PxStatesDictionary _states = new PxStatesDictionary();

        private IPxIOStateProvider _provider;

        #region Properties

        public bool SetStatesEnabled
        {
            get { return _setStatesEnabled; }
            set { _setStatesEnabled = value; }
        }

        public string VarName
        {
            get { return _varName; }
            set { _varName = value; }
        }

        public int VarAddr
        {
            get { return _varAddr; }
            set { _varAddr = value; }
        }

        public IOType VarType
        {
            get { return _varType; }
            set { _varType = value; }
        }

        public IPxIOStateProvider Provider
        {
            get
            {
                return _provider;
            }
            set
            {
                _provider = value;
            }
        }

        public PxStatesDictionary States
        {
            get { return _states; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false with no event when the value matches the previous read. Otherwise clears
        /// every state, turns on those whose bit is set, raises StateUpdated and returns true. Only
        /// bits 0 to 31 are mapped, so a state with an Index outside that range stays off. Example:
        /// a value of 10 (binary 1010) turns on Index 1 and 3.
        /// </summary>
        public bool ReadStates()
        {
            bool stateChanged = false;
            if (Provider == null)
            {
                return stateChanged;
            }

            ulong states = 0;
            // A positive address takes precedence; zero or negative falls back to VarName.
            // UpdateState chooses the same way.
            if (VarAddr > 0)
            {
                states = Provider.ReadStates(VarAddr);
            }
            else
            {
                states = Provider.ReadStates(VarName);
            }

            if (!_firstTime)
            {
                if (states == _lastBits) return stateChanged;
            }
            _firstTime = false;

            _lastBits = states;
            stateChanged = true;

            foreach (PxIOState iostate in States.Values)
            {
                iostate.On = false;
            }

            for (int i = 0; i < 32; i++)
            {
                if (States.ContainsKey(i))
                {
                    PxIOState ioState = States[i];
                    // The shift is done on a 64-bit long, so i = 31 gives a positive value. That
                    // value has only bit i set once it is cast to ulong.
                    long mask = (0x00000001L << i);
                    if ((states & (ulong)mask) != 0)
                    {
                        ioState.On = true;
                    }
                    else
                    {
                        ioState.On = false;
                    }
                }
            }
            if (stateChanged)
                RaiseStateUpdated();
            return stateChanged;
        }

        /// <summary>
        /// Reads the current value from the provider, changes one bit and writes the whole value
        /// back, so other bits keep what the device reported. The PxIOState itself is not updated
        /// and no event is raised; the next ReadStates picks the change up. Does nothing when
        /// writes are disabled, no provider is set, or the state is not one of this variable's own
        /// objects, compared by reference.
        /// </summary>
        public void UpdateState(PxIOState state, bool set)
        {
            if (!SetStatesEnabled) return;
            if (!States.ContainsValue(state)) return;
            if (Provider == null)
            {
                return;
            }

            long states = 0;

            if (VarAddr > 0)
            {
                states = (long)Provider.ReadStates(VarAddr);
            }
            else
            {
                states = (long)Provider.ReadStates(VarName);
            }

            if (set == false)
            {
                // For Index 31 the int shift gives int.MinValue; going through uint keeps it
                // 0x80000000, so only bit 31 is cleared and bits 32 to 63 are kept. C# takes an
                // int shift count modulo 32, so Index 33 acts on bit 1. Example: Index 2 clears 7
                // to 3.
                Int32 mask = (0x00000001 << state.Index);
                states &= ~(long)(uint)mask;
            }
            else
            {
                Int32 mask = (0x00000001 << state.Index);
                // The uint operand widens with zero-extension, so only the one bit is set.
                // Example: Index 2 on a value of 1 gives 5.
                states |= (uint)mask;
            }


            if (VarAddr > 0)
            {
                Provider.WriteStates(VarAddr, (ulong)states);
            }
            else
            {
                Provider.WriteStates(VarName, (ulong)states);
            }
        }

        /// <summary>
        /// Builds a PxIOData with a null Provider. VarType accepts the enum names, case-sensitive,
        /// or a numeric string; a Bits child becomes a state only when Id and Text are non-empty.
        /// Parse failures and a repeated Id throw to the caller.
        /// </summary>
        public static PxIOData FromXml(XmlNode node)
        {
            if (node == null)
            {
                return null;
            }

            PxIOData iodata = new PxIOData();
            foreach (XmlNode aux in node.ChildNodes)
            {
                if (aux.Name == "VarName")
                {
                    iodata.VarName = aux.InnerText;
                }
                else if (aux.Name == "VarAddr")
                {
                    iodata.VarAddr = Convert.ToInt32(aux.InnerText);
                }
                else if (aux.Name == "VarType")
                {
                    iodata.VarType = (IOType)Enum.Parse(typeof(IOType), aux.InnerText);
                }
                else if (aux.Name == "Bits")
                {
                    foreach (XmlNode stateNode in aux.ChildNodes)
                    {
                        XmlAttribute attId = stateNode.Attributes["Id"];
                        if (attId != null && !String.IsNullOrEmpty(attId.Value))
                        {
                            XmlAttribute attText = stateNode.Attributes["Text"];
                            if (attText != null && !String.IsNullOrEmpty(attText.Value))
                            {
                                PxIOState state = new PxIOState();
                                state.Index = Convert.ToInt32(attId.Value);
                                state.Text = attText.Value;
                                iodata.States.Add(state.Index, state);
                            }
                        }
                    }
                }
            }
            return iodata;
        }
        #endregion

        #region Eventi
        public event StateUpdated StateUpdated;
        void RaiseStateUpdated()
        {
            if (StateUpdated != null)
            {
                StateUpdated(this, EventArgs.Empty);
            }
        }
        #endregion
    }
    #endregion

    #region PxIODataCollection
    public class PxIODataCollection : List<PxIOData>
    {
        IPxIOStateProvider _provider;
        #region Properties
        public IPxIOStateProvider Provider
        {
            get
            {
                return _provider;
            }
            // Assigns the provider to the items already in the list; items added later keep a null
            // provider until Provider is set again.
            set
            {
                _provider = value;
                UpdateProvider();
            }
        }
        #endregion

        #region Methods
        void UpdateProvider()
        {
            foreach (PxIOData iod in this)
            {
                iod.Provider = Provider;
            }
        }

        /// <summary>
        /// Appends a PxIOData for every direct IOData child; existing items are kept.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            if (node == null) return;
            foreach (XmlNode aux in node.ChildNodes)
            {
                if (aux.Name == "IOData")
                {
                    PxIOData iodata = PxIOData.FromXml(aux);
                    if (iodata != null)
                    {
                        Add(iodata);
                    }
                }
            }
        }

        /// <summary>
        /// Polls every item without stopping at the first change, so each updates its states and
        /// raises its own event; this collection's event then fires once if any changed.
        /// </summary>
        public bool ReadStates()
        {
            bool stateChanged = false;
            foreach (PxIOData d in this)
            {
                if (d.ReadStates())
                {
                    stateChanged = true;
                }
            }
            if (stateChanged)
                RaiseStateUpdated();
            return stateChanged;
        }
        #endregion

        #region Eventi
        public event StateUpdated StateUpdated;
        void RaiseStateUpdated()
        {
            if (StateUpdated != null)
            {
                StateUpdated(this, EventArgs.Empty);
            }
        }
        #endregion
    }
    #endregion

    #region PxIOStatusManager
    public class PxIOStatusManager
	{
		#region Proprietà
		IPxIOStateProvider _provider;
		PxIODataCollection _ioData = new PxIODataCollection();
		#endregion

		public PxIOStatusManager()
		{
		}

		#region Properties
		public IPxIOStateProvider Provider
		{
			get
			{
				return _provider;
			}
			set
			{
				_provider = value;
                // Also reaches every item loaded so far through the collection.
                _ioData.Provider = value;
			}
		}

		public PxIODataCollection IoData
		{
			get { return _ioData; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The manager's event follows the collection's and fires only when some variable changed.
		/// </summary>
		public void ReadStates()
		{
			bool stateChanged = _ioData.ReadStates();
            if (stateChanged)
                RaiseStateUpdated();
        }

        /// <summary>
        /// Appends the variables of every IODatas element to IoData, which is not cleared first. A
        /// missing file or bad data throws inside the try and is only logged; variables added
        /// before the failure remain.
        /// </summary>
        public virtual void LoadDefinitions(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNodeList list = doc.GetElementsByTagName("IODatas");
                foreach (XmlNode node in list)
                {
                    this._ioData.FromXml(node);
                }
            }
            catch (Exception e)
            {
                PxLogService.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Rewrites every IOData element under the single IODatas node, creating the file first
        /// when it is missing. It returns false when the node is missing or repeated.
        /// </summary>
        public virtual bool SaveDefinitions(string filename)
        {
            try
            {
                XmlNode ioNode = PxParametersManager.LoadDefinitionsNode(filename, "IODatas");
                if (ioNode == null)
                {
                    return false;
                }
                XmlDocument doc = ioNode.OwnerDocument;
                // Writes the layout FromXml reads back; the On flags are not stored.
                foreach (PxIOData iodata in _ioData)
                {
                    XmlNode node = doc.CreateElement("IOData");
                    node.AppendChild(doc.CreateElement("VarName")).InnerText = iodata.VarName;
                    node.AppendChild(doc.CreateElement("VarAddr")).InnerText = iodata.VarAddr.ToString();
                    node.AppendChild(doc.CreateElement("VarType")).InnerText = iodata.VarType.ToString();
                    XmlNode bits = node.AppendChild(doc.CreateElement("Bits"));
                    foreach (PxIOState state in iodata.States.Values)
                    {
                        XmlElement b = doc.CreateElement("Bit");
                        b.SetAttribute("Id", state.Index.ToString());
                        b.SetAttribute("Text", state.Text);
                        bits.AppendChild(b);
                    }
                    ioNode.AppendChild(node);
                }
                doc.Save(filename);
            }
            catch (Exception e)
            {
                PxLogService.Error(e.Message, e);
                return false;
            }

            return true;
        }
		#endregion

		#region Eventi
		public event StateUpdated StateUpdated;
		void RaiseStateUpdated()
		{
			if ( StateUpdated != null ) 
			{
				StateUpdated(this, EventArgs.Empty);
			}
		}
		#endregion
	}
    #endregion
}
