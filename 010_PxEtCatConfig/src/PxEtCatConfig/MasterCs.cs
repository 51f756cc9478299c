/*
 * Wraps the master part of the configuration, namely a PxEthercatMasterCfgData object, the frame
 * Info and the list of init commands, and draws them into the form's configuration tree. AddInfo
 * creates the "Master" top-level node with an "Info" child and an empty "InitCmds" child.
 * AddInitCmd then appends each command under "InitCmds" with one child node per field. Both
 * methods address the tree by fixed indices, so the Master node must be the first top-level node
 * and AddInfo must run before any AddInitCmd.
 */
using System.Collections.Generic;
using Velrazo.Ethercat.Custom;

namespace PxEtCatConfig
{
    class MasterCs
    {
        /// <summary>
        /// Null until AddInfo runs; each AddInfo call replaces it.
        /// </summary>
        private Info MyInfo;
        private IList<InitCmd> MyInitCmd = new List<InitCmd>();
        private MainCtrl MyForm;

        /// <summary>
        /// Costruttore di MasterCs che inserisce nell'albero di configurazione
        /// le informazioni di configurazione se passata la variabile Velrazo...Cfg
        /// </summary>
        /// <param name="Fm">Applicazione principale per controllare l'Albero di configurazione</param>
        /// <param name="cfg">Configurazione da passare, se null si fa la configurazione ex-novo</param>
        public MasterCs(MainCtrl Fm, PxEthercatMasterCfgData cfg)
        {
            MyForm = Fm;
            // A null cfg starts a fresh master configuration; otherwise cfg is stored as given.
            if (cfg == null)
            {
                Config = new PxEthercatMasterCfgData();
                return;
            }
            Config = cfg;

        }
//******************************************************************************
#region Add----
        internal void AddInfo(string Destination, string Source, string EtherType, string Name)
        {
            MyInfo = new Info();
            MyInfo.Destination = Destination;
            MyInfo.Source = Source;
            MyInfo.EtherType = EtherType;
            MyInfo.Name = Name;
            // The Master node is tagged with Config, so the configuration can be read back from
            // the node's Tag.
            MyForm.ActualConfig.Nodes.Add("Master", "Master", 0, 0).Tag = Config ;
            // Info sits at index 0 and InitCmds at index 1 under Master, and AddInitCmd relies on
            // those positions.
            MyForm.ActualConfig.Nodes[0].Nodes.Add("Info", "Info", 2, 2);
            MyForm.ActualConfig.Nodes[0].Nodes[0].Nodes.Add("Name",
                "Name = " + MyInfo.Name, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[0].Nodes.Add("Destination",
                "Destination = " + MyInfo.Destination, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[0].Nodes.Add("Source",
                "Source = " + MyInfo.Source, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[0].Nodes.Add("EtherType",
                "EtherType = " + MyInfo.EtherType, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes.Add("InitCmds", "InitCmds", 3, 3);
        }
        internal void AddInitCmd(InitCmd Init)
        {
            MyInitCmd.Add(Init);
            // The new node is the InitCmds child at MyInitCmd.Count - 1 only while every InitCmd
            // node is added through this method, one per list entry.
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes.Add("InitCmd", "InitCmd(" +
                Init.IndexInit.ToString() + ")", 5, 5).Tag = Init;

            // Transition stays null until InitCmd.AddTransition has been called, so each command
            // needs at least one transition before it is added here; one child is added per
            // transition, in the order they were added.
            for (int i = 0; i < Init.Transition.Length; i++)
            {
                MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add("Transition",
                    "Transition = " + Init.Transition[i], 4, 4);
            }
            // The remaining fields follow in a fixed order; values are shown as stored, and a null
            // field renders as its label alone.
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                    "BeforeSlave", "BeforeSlave = " + Init.BeforeSlave, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Comment", "Comment = " + Init.Comment, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Requires", "Requires = " + Init.Requires, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Cmd", "Cmd = " + Init.Cmd, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Cnt", "Cnt = " + Init.Cnt, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Ccs", "Ccs = " + Init.Ccs, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Adp", "Adp = " + Init.Adp, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Ado", "Ado = " + Init.Ado, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Addr", "Addr = " + Init.Addr, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Data", "Data = " + Init.Data, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "DataLength", "DataLength = " + Init.DataLength, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "Retries", "Retries = " + Init.Retries, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "ValidateData", "Validate Data = " + Init.ValidateData, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "ValidateDataMask", "Validate DataMask= " + Init.ValidateDataMask, 4, 4);
            MyForm.ActualConfig.Nodes[0].Nodes[1].Nodes[MyInitCmd.Count - 1].Nodes.Add(
                "ValidateTimeOut", "Validate TimeOut= " + Init.ValidateTimeOut, 4, 4);
        }

#endregion
//******************************************************************************
#region Get----
        internal Info GetInfo
        {
            get {return MyInfo; }
        }
        /// <summary>
        /// Returns the live list, so commands added later by AddInitCmd also appear through it.
        /// </summary>
        internal IList<InitCmd> GetInitCmd
        {
            get { return MyInitCmd; }
        }
        /// <summary>
        /// Assigned by the constructor on both paths, so it is set from construction onward.
        /// </summary>
        public PxEthercatMasterCfgData Config { get; set; }

#endregion
    }
}
