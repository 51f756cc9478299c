/*
 * Holds the user-defined master settings, with defaults set in the constructor. LoadFromXml reads
 * the children of a single CustomConfig element and SaveToxml writes them back. Flags are stored
 * as integer text, 1 or 0, and read back as true for any non-zero value. When a value fails to
 * parse, only that field falls back to its default, and the other fields still load. Fields whose
 * element is absent keep whatever value the object already had.
 */
using System;
using System.Linq;
using System.Xml;

namespace Velrazo.Ethercat.Custom {
    /// <summary>
    /// Definition of custom (user-defined) configuration
    /// </summary>
    public class PxEthercatMasterCfgData {
        #region Protected members
        /// <summary>
        /// Starts as true, and the constructor assigns true again through DCSyncEnabled.
        /// </summary>
        private bool _dcSyncEnabled = true;
        #endregion

        #region Constructor
        /// <summary>
        /// These defaults repeat the fallback values in LoadFromXml's catch blocks. Changing one
        /// place without the other makes a missing element and a malformed element produce
        /// different values.
        /// </summary>
        public PxEthercatMasterCfgData() {
            this.UseDefaultRepetitionsData = true;
            this.NumRepetitions = 10;
            this.RepetitionTime = 10;
            this.PDBeforeSafeOp = true;
            this.AutoDCSync = true;
            this.DCSyncEnabled = true;
            this.AutosetDCTime = true;
            this.ShiftTime = 30;
            this.TAU = 2d;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Use default repetitions data
        /// </summary>
        public bool UseDefaultRepetitionsData { get; set; }

        /// <summary>
        /// Number of repetitions
        /// </summary>
        public int NumRepetitions { get; set; }

        /// <summary>
        /// Repetition time
        /// </summary>
        public int RepetitionTime { get; set; }

        /// <summary>
        /// Sync process data before safe operational
        /// </summary>
        public bool PDBeforeSafeOp { get; set; }

        /// <summary>
        /// Automatic DC synchronization
        /// </summary>
        public bool AutoDCSync { get; set; }

        /// <summary>
        /// DCSYNC enable
        /// </summary>
        public bool DCSyncEnabled {
            get { return _dcSyncEnabled; }
            set { _dcSyncEnabled = value; }
        }

        /// <summary>
        /// Automatically set DC time
        /// </summary>
        public bool AutosetDCTime { get; set; }

        /// <summary>
        /// Shift time
        /// </summary>
        public int ShiftTime { get; set; }

        /// <summary>
        /// TAU
        /// </summary>
        public double TAU { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Load from xml document
        /// </summary>
        /// <param name="doc"></param>
        public void LoadFromXml(XmlDocument doc) {
            if(doc == null)
                return;

            // The outer catch swallows any failure. Fields already assigned before the failure
            // keep their new values.
            try {
                // GetElementsByTagName matches at any depth. If the document has zero or several
                // CustomConfig elements, nothing is loaded.
                XmlNodeList specificCfg = doc.GetElementsByTagName("CustomConfig");

                if(specificCfg.Count == 1) {
                    // Enumerating the node yields every child node, including text and comment
                    // nodes. Their names (such as "#text") match no branch and are skipped, as are
                    // unknown element names.
                    foreach(XmlNode repData in specificCfg[0]) {
                        if(repData.Name == "UseDefaultRepetitionsData") {
                            try {
                                // Convert.ToInt32 accepts only integer text in the current
                                // culture. "2" gives true and "0" gives false, while "true" or ""
                                // throws, so the catch sets the flag to true.
                                int useDefData = Convert.ToInt32(repData.InnerText);
                                this.UseDefaultRepetitionsData = (useDefData != 0);
                            }
                            catch {
                                this.UseDefaultRepetitionsData = true;
                            }
                        }
                        else if(repData.Name == "NumRepetitions") {
                            try {
                                // Out-of-range text such as "99999999999" overflows Int32 and
                                // lands in the catch, which sets 10.
                                this.NumRepetitions = Convert.ToInt32(repData.InnerText);
                            }
                            catch {
                                this.NumRepetitions = 10;
                            }
                        }
                        else if(repData.Name == "RepetitionTime") {
                            try {
                                this.RepetitionTime = Convert.ToInt32(repData.InnerText);
                            }
                            catch {
                                this.RepetitionTime = 10;
                            }
                        }
                        else if(repData.Name == "PDBeforeSafeOp") {
                            try {
                                int useCycPdo = Convert.ToInt32(repData.InnerText);
                                this.PDBeforeSafeOp = (useCycPdo != 0);
                            }
                            catch {
                                this.PDBeforeSafeOp = true;
                            }
                        }
                        else if(repData.Name == "AutoDCSync") {
                            try {
                                int autoDCSync = Convert.ToInt32(repData.InnerText);
                                this.AutoDCSync = (autoDCSync != 0);
                            }
                            catch {
                                this.AutoDCSync = true;
                            }
                        }
                        else if(repData.Name == "DCSyncEnabled") {
                            try {
                                int syncEnabled = Convert.ToInt32(repData.InnerText);
                                this.DCSyncEnabled = (syncEnabled != 0);
                            }
                            catch {
                                this.DCSyncEnabled = true;
                            }
                        }
                        else if(repData.Name == "AutosetDCTime") {
                            try {
                                int autoSetDCTime = Convert.ToInt32(repData.InnerText);
                                this.AutosetDCTime = (autoSetDCTime != 0);
                            }
                            catch {
                                this.AutosetDCTime = true;
                            }
                        }
                        else if(repData.Name == "ShiftTime") {
                            try {
                                this.ShiftTime = Convert.ToInt32(repData.InnerText);
                            }
                            catch {
                                this.ShiftTime = 30;
                            }
                        }
                        else if(repData.Name == "TAU") {
                            try {
                                this.TAU = Convert.ToDouble(repData.InnerText);
                            }
                            catch {
                                this.TAU = 2d;
                            }
                        }
                    }
                }
            }
            catch(System.Exception) {
                // Some error occurred ex->loading failed
            }
        }

        /// <summary>
        /// Save to xml document
        /// </summary>
        /// <param name="doc"></param>
        public void SaveToxml(XmlDocument doc) {
            if(doc == null)
                return;

            XmlNode specCfg = null;
            // Only the first CustomConfig element is reused. When none exists, a new one is
            // appended to doc.LastChild, so the document must already contain a root element as
            // its last top-level node.
            XmlNodeList rn = doc.GetElementsByTagName("CustomConfig");
            if(rn.Count <= 0) {
                specCfg = doc.CreateElement("CustomConfig");
                doc.LastChild.AppendChild(specCfg);
            }
            else {
                specCfg = rn[0];
                // RemoveAll drops both the old child elements and any attributes. Without it, a
                // repeated save would append a second set of values.
                specCfg.RemoveAll();
            }

            XmlNode node = doc.CreateElement("UseDefaultRepetitionsData");
            // Convert.ToInt32(bool) gives 1 or 0, which matches the != 0 test used when loading.
            node.InnerText = (Convert.ToInt32(this.UseDefaultRepetitionsData)).ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("NumRepetitions");
            node.InnerText = this.NumRepetitions.ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("RepetitionTime");
            node.InnerText = this.RepetitionTime.ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("PDBeforeSafeOp");
            node.InnerText = (Convert.ToInt32(this.PDBeforeSafeOp)).ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("AutoDCSync");
            node.InnerText = (Convert.ToInt32(this.AutoDCSync)).ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("DCSyncEnabled");
            node.InnerText = (Convert.ToInt32(this.DCSyncEnabled)).ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("AutosetDCTime");
            node.InnerText = (Convert.ToInt32(this.AutosetDCTime)).ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("ShiftTime");
            // ShiftTime is already an int, so the conversion leaves the value unchanged. For
            // example, the default 30 is written as "30".
            node.InnerText = (Convert.ToInt32(this.ShiftTime)).ToString();
            specCfg.AppendChild(node);

            node = doc.CreateElement("TAU");
            // The default 2.0 is written as "2".
            node.InnerText = this.TAU.ToString();
            specCfg.AppendChild(node);
        }

        #endregion
    }
}
