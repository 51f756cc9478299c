/*
 * Holds alarm definitions loaded from XML, polls alarm words through a provider and keeps the list
 * of active alarms. Definitions are grouped per variable: PxAlarmsCollection maps a variable name
 * to a PxAlarmsDataCollection, which maps a bit index to the PxAlarmData reported when that bit is
 * set. ReadAlarm returns at once while Provider is null, and finds nothing to read until
 * LoadDefinitions has filled AlarmsDefinitions. Each ReadAlarm reads one value per variable,
 * rebuilds CurrentsAlarms from clones of the matching definitions and raises OnAlarmsUpdated when
 * a value changed. LogAlarms and SaveDefinitions write the current alarms and the definitions back
 * to files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Velrazo.Core.Globalization;
using Velrazo.Core.Services.Log;

namespace Velrazo.Core.NGManagers
{
    #region PxAlarmsManager

    #region PxAlarmData
    /// <summary>
    /// One alarm definition: the bit that triggers it, the Id written by LogAlarms, the Text that
    /// LogAlarms passes through Locale.Instance, and an optional description. Id and Bit start at
    /// -1 until set.
    /// </summary>
    public class PxAlarmData
	{
        private int _id = -1;
        private int _bit = -1;
		private string _text = string.Empty;	
		private string _descr = string.Empty;	

		public PxAlarmData()
		{
		}

        #region Properties
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int Bit
        {
            get { return _bit; }
            set { _bit = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public string Description
        {
            get { return _descr; }
            set { _descr = value; }
        }

        #endregion

		#region Methods
		/// <summary>
		/// Copies all four fields, and strings are immutable, so the clone can be changed without
		/// touching its source. ReadAlarm puts these clones, not the definitions, into
		/// CurrentsAlarms.
		/// </summary>
		public PxAlarmData Clone()
		{
			PxAlarmData clone = new PxAlarmData();
			clone.Id = this.Id;
            clone.Bit = this.Bit;
			clone.Text = this.Text;
			clone.Description = this.Description;
			return clone;
		}
		#endregion
	}
    #endregion

    #region PxAlarmsDataList
    public class PxAlarmsDataList : List<PxAlarmData>
	{
	}
    #endregion

    #region PxAlarmsDataCollection
    /// <summary>
    /// Alarm definitions for one variable, keyed by bit index when loaded from XML, plus the
    /// variable's name and address and CurrValue, the last value ReadAlarm read for it.
    /// </summary>
    public class PxAlarmsDataCollection : Dictionary<int, PxAlarmData>
    {

        string _varName = String.Empty;
        int _varAddr = 0;
        int _currValue = 0;

        public PxAlarmsDataCollection()
		{
		}

        /// <summary>
        /// Keys the new entry by id. ReadAlarm looks entries up by bit index, so an entry added
        /// here is found only for the bit number equal to its id. A duplicate id throws
        /// ArgumentException.
        /// </summary>
        public void Add(int id, int bit, string text, string descr)
        {
            PxAlarmData data = new PxAlarmData();
            data.Id = id;
            data.Bit = bit;
            data.Text = text;
            data.Description = descr;
            Add(id, data);
        }

        /// <summary>
        /// Checks the key, which for loaded definitions is the bit index, not the alarm Id.
        /// </summary>
        public bool Contains(int id)
		{
            return this.ContainsKey(id);
		}

		public bool Contains(PxAlarmData data)
		{
			return this.ContainsValue(data);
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

        public int CurrValue
        {
            get { return _currValue; }
            set { _currValue = value; }
        }
    }
    #endregion

    #region PxAlarmsCollection
    /// <summary>
    /// Maps a variable name to its alarm definitions; LoadDefinitions adds each AlarmData block
    /// under its VarName, so two blocks with one name make Dictionary.Add throw.
    /// </summary>
    public class PxAlarmsCollection : Dictionary<string, PxAlarmsDataCollection>
    {
    }
    #endregion

    #region PxAlarmsManager
    public class PxAlarmsManager
    {
        protected UInt32 _currAlarmsVal = 0;

        private IPxAlarmsProvider _provider;

        private PxAlarmsCollection _alarmsDefs = new PxAlarmsCollection();
        private PxAlarmsDataList _currAlarms = new PxAlarmsDataList();
        private CANCodeManager _canAlarms = new CANCodeManager();

        public IPxAlarmsProvider Provider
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

        public PxAlarmsCollection AlarmsDefinitions
        {
            get { return _alarmsDefs; }
        }

        public PxAlarmsDataList CurrentsAlarms
        {
            get { return _currAlarms; }
        }

        public CANCodeManager CANAlarms
        {
            get { return this._canAlarms; }
        }

        /// <summary>
        /// Writes a separator, the local date and time in the culture's short formats, then one
        /// "Id-text" line per active alarm. With append false any existing file is deleted first,
        /// so it holds only this snapshot. Any exception is swallowed, and the finally block still
        /// closes the writer.
        /// </summary>
        public virtual void LogAlarms(string file, bool append)
        {
            if (append == false)
            {
                if (File.Exists(file) == true)
                {
                    File.Delete(file);
                }
            }
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(file, append);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("----------------------------------");
                DateTime now = DateTime.Now;
                sb.AppendLine(now.ToShortDateString() + " " + now.ToShortTimeString());
                foreach (PxAlarmData data in this.CurrentsAlarms)
                {
                    sb.AppendLine(data.Id.ToString() + "-" + Locale.Instance[data.Text]);
                }
                sw.Write(sb.ToString());
                sw.Flush();
            }
            catch
            {
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        #region Methods
        /// <summary>
        /// Adds one PxAlarmsDataCollection per AlarmData element found anywhere in the file;
        /// existing definitions are kept, not cleared. A missing file returns silently. An
        /// exception, such as a non-numeric VarAddr or a repeated VarName or bit, ends the load
        /// silently and leaves the blocks read before it in place.
        /// </summary>
        public virtual void LoadDefinitions(string fileName)
        {
            if (File.Exists(fileName) == false)
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlNodeList list = doc.GetElementsByTagName("AlarmData");
                foreach (XmlNode node in list)
                {
                    PxAlarmsDataCollection data = LoadAlarmDataDefs(node);
                    if (data != null)
                    {
                        this.AlarmsDefinitions.Add(data.VarName, data);
                    }
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Rewrites every AlarmData element under the single AlarmsData node, creating the file
        /// first when it is missing. It returns false when the node is missing or repeated.
        /// </summary>
        public virtual bool SaveDefinitions(string filename)
        {
            try
            {
                XmlNode alarmsNode = PxParametersManager.LoadDefinitionsNode(filename, "AlarmsData");
                if (alarmsNode == null)
                {
                    return false;
                }
                XmlDocument doc = alarmsNode.OwnerDocument;
                // Writes the layout LoadAlarmDataDefs reads back; CurrValue is not written.
                foreach (PxAlarmsDataCollection data in AlarmsDefinitions.Values)
                {
                    XmlNode node = doc.CreateElement("AlarmData");
                    node.AppendChild(doc.CreateElement("VarName")).InnerText = data.VarName;
                    node.AppendChild(doc.CreateElement("VarAddr")).InnerText = data.VarAddr.ToString();
                    XmlNode alarms = node.AppendChild(doc.CreateElement("Alarms"));
                    foreach (PxAlarmData alarm in data.Values)
                    {
                        XmlElement a = doc.CreateElement("Alarm");
                        a.SetAttribute("Id", alarm.Id.ToString());
                        a.SetAttribute("Bit", alarm.Bit.ToString());
                        a.SetAttribute("Text", alarm.Text);
                        a.SetAttribute("Description", alarm.Description);
                        alarms.AppendChild(a);
                    }
                    alarmsNode.AppendChild(node);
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

		/// <summary>
		/// Builds one variable's definitions from an AlarmData node. Each child of Alarms becomes
		/// an entry only when Id, Bit and Text are all present and non-empty; Description is
		/// optional. Entries are keyed by Bit, which ReadAlarm matches against set bits.
		/// Convert.ToInt32 failures and duplicate bits throw to the caller.
		/// </summary>
		protected virtual PxAlarmsDataCollection LoadAlarmDataDefs(XmlNode node)
		{
			if (node == null) return null;
			
			PxAlarmsDataCollection colData = new PxAlarmsDataCollection();
			foreach(XmlNode aux in node.ChildNodes)
			{
				if (aux.Name == "VarName") 
				{
					colData.VarName = aux.InnerText;
				}
                if (aux.Name == "VarAddr")
                {
                    colData.VarAddr = Convert.ToInt32(aux.InnerText);
                }
                else if (aux.Name == "Alarms")
                {
                    foreach (XmlNode alarmNode in aux.ChildNodes)
                    {
                        XmlAttribute attId = alarmNode.Attributes["Id"];
                        if (attId != null && !String.IsNullOrEmpty(attId.Value))
                        {
                            XmlAttribute attBit = alarmNode.Attributes["Bit"];
                            if (attBit != null && !String.IsNullOrEmpty(attBit.Value))
                            {
                                XmlAttribute attText = alarmNode.Attributes["Text"];
                                if (attText != null && !String.IsNullOrEmpty(attText.Value))
                                {
                                    PxAlarmData data = new PxAlarmData();
                                    data.Id = Convert.ToInt32(attId.Value);
                                    data.Bit = Convert.ToInt32(attBit.Value);
                                    data.Text = attText.Value;
                                    XmlAttribute attDescr = alarmNode.Attributes["Description"];
                                    if (attDescr != null)
                                    {
                                        data.Description = attDescr.Value;
                                    }
                                    colData.Add(data.Bit, data);
                                }
                            }
                        }
                    }
                }
			}
			return colData;
		}

        /// <summary>
        /// Asks the provider to reset, then rereads at once so CurrentsAlarms and the event show
        /// the state after the reset. With no provider, ReadAlarm also returns early and nothing
        /// changes.
        /// </summary>
        public virtual void ResetAlarms()
        {
            if (Provider != null)
            {
                Provider.ResetAlarms();
            }
            this.ReadAlarm(false);
        }

        public event AlarmsUpdates OnAlarmsUpdated;
        protected void RaiseAlarmsUpdates(EventArgs args)
        {
            if (OnAlarmsUpdated != null)
            {
                OnAlarmsUpdated(this, args);
            }
        }

        /// <summary>
        /// Reads each variable once, collects a clone for every set bit that has a definition, and
        /// refills the same CurrentsAlarms object, so references callers hold stay valid. Each
        /// CurrValue ends equal to the value just read; the event fires when any value differs from
        /// its previous CurrValue, or always when force is true.
        /// </summary>
        public virtual void ReadAlarm(bool force)
        {
            if (_provider == null) return;

            PxAlarmsDataList list = new PxAlarmsDataList();
            bool needToUpdate = false;

            foreach (PxAlarmsDataCollection data in AlarmsDefinitions.Values)
            {
                Int32 alarmVal = this.Provider.ReadValue(data.VarName);
                // All bits 0 to 31 are tested.
                for (Int32 i = 0; i < 32; i++)
                {
                    // The int shift gives int.MinValue for i = 31, which the cast turns into
                    // 0x80000000. In the test both operands widen to long, so a negative alarmVal
                    // is sign-extended and its bit 31 still equals the mask. Example: alarmVal 5
                    // matches i = 0 and i = 2.
                    UInt32 mask = (UInt32)(0x00000001 << i);
                    if ((alarmVal & mask) == mask)
                    {
                        // Set bits with no definition are ignored.
                        if (data.Contains(i))
                        {
                            PxAlarmData d = data[i].Clone();
                            list.Add(d);
                        }
                    }
                }
                if (!force)
                {
                    if (alarmVal != data.CurrValue)
                    {
                        needToUpdate = true;
                        data.CurrValue = alarmVal;
                    }
                }
                else
                {
                    needToUpdate = true;
                }
                if (alarmVal != data.CurrValue)
                {
                    needToUpdate = true;
                    data.CurrValue = alarmVal;
                }
            }
            // The list is rebuilt on every call, even when no event is raised.
            CurrentsAlarms.Clear();
            CurrentsAlarms.AddRange(list);
            if (needToUpdate)
            {
                RaiseAlarmsUpdates(EventArgs.Empty);
            }
        }
        #endregion
    }
    #endregion
    #endregion
}
