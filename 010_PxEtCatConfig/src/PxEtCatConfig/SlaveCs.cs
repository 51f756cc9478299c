/*
 * Builds one slave's branch in the owner form's ActualConfig tree from parsed settings objects,
 * and keeps those objects for later reads. AddInfoSlave creates the top-level Slave node with its
 * Info child. AddProcessData and AddMailBox then find that slave by position (IndexSlave + 1) and
 * expect their sections to land at children 1 and 2, so they must run in that order straight after
 * AddInfoSlave. AddDC instead finds the slave by counting Slave nodes, and AddInitCmd finds its
 * section by key. Leaf nodes show "name = value" text with image index 4.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PxEtCatConfig
{
    class SlaveCs
    {
        /// <summary>
        /// Owner form; every Add method writes into its ActualConfig tree, so it must not be null.
        /// </summary>
        MainCtrl MyForm;
        InfoSlave MyInfoSlave;
        ProcessDataSlave MyProcess;
        MailBoxs MyMailBox;
        DCcs MyDc;
        /// <summary>
        /// Created at declaration, so AddStruInitCmd works without further setup.
        /// </summary>
        IList<InitCmdT> MyInitCmd = new List<InitCmdT>();


        public SlaveCs(MainCtrl Fm)
        {
            MyForm = Fm;
        }



        /// <summary>
        /// Appends the Slave node at the end of the top-level nodes and finds it again at Count -
        /// 1. Info becomes child 0 because the node is new, and the Nodes[0] lookups below rely on
        /// that.
        /// </summary>
        internal void AddInfoSlave(InfoSlave InfoS)
        {
            MyInfoSlave = InfoS;
            this.MyForm.ActualConfig.Nodes.Add( "Slave", "Slave (" + InfoS.Name +")", 1, 1);
            int IndexNode = this.MyForm.ActualConfig.Nodes.Count - 1;
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes.Add("Info", "Info", 2, 2);
               
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("Name", "Name = " + InfoS.Name, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("PhysAddr", "PhysAddr = " + InfoS.PhysAddr, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("AutoIncAddr", "AutoIncAddr = " + InfoS.AutoIncAddr, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("Physics", "Physics = " + InfoS.Physics, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("VendorId", "VendorId = " + InfoS.VendorId, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("ProductCode", "ProductCode = " + InfoS.ProductCode, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("RevisionNo", "RevisionNo = " + InfoS.RevisionNo, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexNode].Nodes[0].Nodes.Add("SerialNo", "SerialNo = " + InfoS.SerialNo, 4, 4);
        }

        /// <summary>
        /// Node is a 0-based rank among the top-level nodes keyed "Slave", not a tree index. With
        /// top-level nodes [a non-slave node, Slave, Slave], Node = 1 selects index 2. If there are
        /// too few Slave nodes nothing is added, but MyDc is still replaced.
        /// </summary>
        internal void AddDC(DCcs Dc, int Node)
        {
            MyDc = Dc;

            int IndexNode = 0;

            for (int i = 0; i < this.MyForm.ActualConfig.Nodes.Count; i++)
            {

                if (this.MyForm.ActualConfig.Nodes[i].Name == "Slave")
                {
                    if (IndexNode == Node)
                    {
                        // MyDc was assigned above, so this Tag is Dc itself; UpdateDCNode later
                        // uses it to rebuild the four child labels.
                        this.MyForm.ActualConfig.Nodes[i].Nodes.Add("DC", "DC", 17, 17).Tag = this.DC;

                        // The DC node was just appended, so it is the last child.
                        int IndexNode2 = this.MyForm.ActualConfig.Nodes[i].Nodes.Count - 1;
                        this.MyForm.ActualConfig.Nodes[i].Nodes[IndexNode2].Nodes.Add("ReferenceClock", "ReferenceClock = " + Dc.ReferenceClock, 4, 4);
                        this.MyForm.ActualConfig.Nodes[i].Nodes[IndexNode2].Nodes.Add("CycleTime0", "CycleTime0 = " + Dc.CycleTime0, 4, 4);
                        this.MyForm.ActualConfig.Nodes[i].Nodes[IndexNode2].Nodes.Add("CycleTime1", "CycleTime1 = " + Dc.CycleTime1, 4, 4);
                        this.MyForm.ActualConfig.Nodes[i].Nodes[IndexNode2].Nodes.Add("ShiftTime", "ShiftTime = " + Dc.ShiftTime, 4, 4);
                        return;
                    }
                    else
                    {
                        IndexNode++;
                    }
                }
            }

        }



        /// <summary>
        /// Assumes slave k sits at top-level index k + 1, and that ProcessData becomes child 1,
        /// which holds only while Info is the slave's only child.
        /// </summary>
        internal void AddProcessData(ProcessDataSlave Process, int IndexSlave)       
        {
            MyProcess = Process;           
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes.Add("ProcessData","ProcessData", 10, 10);

            // Position of the next direction node under ProcessData: Send takes 0 when present,
            // and Recv takes 1 after a Send or 0 when there is none.
            int IndexNode = 0;

            if (Process.MySend != null)
            {
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[1].Nodes.Add("Send","Send", 7, 7);      
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[1].Nodes[IndexNode].Nodes.Add("BitStart", "BitStart  = " + Process.MySend.BitStart, 4, 4);
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[1].Nodes[IndexNode].Nodes.Add("BitLength", "BitLength  = " + Process.MySend.BitLength, 4, 4);                                
                IndexNode++;
            }
            if (Process.MyReceive != null)
            {
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[1].Nodes.Add("Recv", "Recv", 8, 8);    
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[1].Nodes[IndexNode].Nodes.Add("BitStart", "BitStart  = " + Process.MyReceive.BitStart, 4, 4);
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[1].Nodes[IndexNode].Nodes.Add("BitLength", "BitLength  = " + Process.MyReceive.BitLength, 4, 4);             
            }
        }


        /// <summary>
        /// Expects ProcessData at child 1 so that Mailbox lands at child 2. Under Mailbox, Send,
        /// Recv, Protocol and InitCmds become children 0 to 3 in the order added, and the fixed
        /// indexes below depend on that. MySend and MyReceive must both be non-null.
        /// </summary>
        internal void AddMailBox(MailBoxs MyBox, int IndexSlave)   
        {
            MyMailBox = MyBox;
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes.Add("Mailbox","Mailbox", 6, 6);


            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes.Add("Send","Send", 7, 7);
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[0].Nodes.Add("Start",  "Start  = " + MyBox.MySend.Start, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[0].Nodes.Add("Length", "Length  = " + MyBox.MySend.Length, 4, 4);
               

            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes.Add("Recv","Recv", 8, 8);
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[1].Nodes.Add("Start",    "Start  = " + MyBox.MyReceive.Start, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[1].Nodes.Add("Length",   "Length  = " + MyBox.MyReceive.Length, 4, 4);
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[1].Nodes.Add("PollTime", "PollTime  = " + MyBox.MyReceive.PollTime, 4, 4);
                

            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes.Add("Protocol","Protocol", 9, 9);
            // The protocol node's only child shows the raw Protocol string, with no "name ="
            // prefix.
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[2].Nodes.Add("Ptr", MyBox.Protocol, 4, 4);


            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes.Add("InitCmds","InitCmds", 3, 3);


            // InitCmds is empty before the loop, so command i becomes child i. Example: commands
            // with IndexInit 3 and 7 appear as InitCmd(3) and InitCmd(7) at children 0 and 1.
            for (int i = 0; i < MyBox.InitCmd.Count; i++)
            {
                // The Tag holds the InitCmdS object itself, unlike AddInitCmd, which sets no Tag.
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes.Add("InitCmd", "InitCmd(" + MyBox.InitCmd[i].IndexInit.ToString() + ")", 5, 5).Tag = MyBox.InitCmd[i];              
                // Transition must be non-null here, so each command needs at least one
                // AddTransition call.
                for (int j = 0; j < MyBox.InitCmd[i].Transition.Length; j++)
                {
                    this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Transition", "Transition = " + MyBox.InitCmd[i].Transition[j], 4, 4);                    
                }
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("BeforeSlave",  "BeforeSlave = "   + MyBox.InitCmd[i].BeforeSlave, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Requires", "Requires = " + MyBox.InitCmd[i].Requires, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Comment", "Comment = " + MyBox.InitCmd[i].Comment, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Timeout", "Timeout = " + MyBox.InitCmd[i].Timeout, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Ccs", "Ccs = " + MyBox.InitCmd[i].Ccs, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Cnt", "Cnt = " + MyBox.InitCmd[i].Cnt, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Index", "Index = " + MyBox.InitCmd[i].Index, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("SubIndex", "SubIndex = " + MyBox.InitCmd[i].SubIndex, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("Data", "Data = " + MyBox.InitCmd[i].Data, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("DataLength", "DataLength = " + MyBox.InitCmd[i].DataLength, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("ValidateData", "Validate Data = " + MyBox.InitCmd[i].ValidateData, 4, 4);                
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("ValidateDataMask", "Validate DataMask = " + MyBox.InitCmd[i].ValidateDataMask, 4, 4);               
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes[2].Nodes[3].Nodes[0 + i].Nodes.Add("ValidateTimeOut", "Validate TimeOut = " + MyBox.InitCmd[i].ValidateTimeOut, 4, 4);                
            }

        }


        // Implemention GetProperty

        internal DCcs DC
        {
            // Null until AddDC runs.
            get { return MyDc; } 
        }

        #region Temporaire
        /// <summary>
        /// AddInitCmd finds this section by its name, since a slave without a mailbox has it at
        /// child 2 instead of 3.
        /// </summary>
        internal void AddSectionInitCmds(int IndexSlave)
        {
            // AddInitCmd looks up this section by key among the slave's direct children, so this
            // must run before it. The InitCmds node that AddMailBox creates sits under Mailbox and
            // is not found there.
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes.Add("InitCmds", "InitCmds", 3, 3);
        }

        /// <summary>
        /// Only records the wrapper; nothing is added to the tree.
        /// </summary>
        internal void AddStruInitCmd(InitCmdT Init)
        {
            MyInitCmd.Add(Init);
        }

        internal IList<InitCmdT> InitCmd
        {
            get { return MyInitCmd; }
        }

        /// <summary>
        /// Count must equal the number of InitCmd nodes already in this slave's InitCmds section,
        /// because the new node is reached by that position: pass 0, 1, 2 for the first three
        /// commands. The section is found by key directly under the slave, so AddSectionInitCmds
        /// must have created it.
        /// </summary>
        internal void AddInitCmd(InitCmd Init, int IndexSlave, int Count)
        {
            this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes.Add("InitCmd", "InitCmd(" + Init.IndexInit.ToString() + ")", 5, 5);           
            // Init.Transition must be non-null; transitions are listed first, then the fixed
            // fields in the order below.
            for (int j = 0; j < Init.Transition.Length; j++)
                {
                    this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Transition", "Transition = " + Init.Transition[j], 4, 4); 
                }
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Comment", "Comment = " + Init.Comment, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("BeforeSlave", "BeforeSlave = " + Init.BeforeSlave, 4, 4);
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Requires", "Requires = " + Init.Requires, 4, 4); 
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Cmd", "Cmd = " + Init.Cmd, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Cnt", "Cnt = " + Init.Cnt, 4, 4); 
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Ccs", "Ccs = " + Init.Ccs, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Adp", "Adp = " + Init.Adp, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Ado", "Ado = " + Init.Ado, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Addr", "Addr = " + Init.Addr, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Data", "Data = " + Init.Data, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("DataLength", "DataLength = " + Init.DataLength, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("Retries", "Retries = " + Init.Retries, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("ValidateData", "Validate Data = " + Init.ValidateData, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("ValidateDataMask", "Validate DataMask = " + Init.ValidateDataMask, 4, 4);  
                this.MyForm.ActualConfig.Nodes[IndexSlave + 1].Nodes["InitCmds"].Nodes[Count].Nodes.Add("ValidateTimeOut", "Validate TimeOut = " + Init.ValidateTimeOut, 4, 4);  

        } 
              
        #endregion

        /// <summary>
        /// Info, ProcessData and MailBox return whatever the matching Add method last stored, or
        /// null before it has run.
        /// </summary>
        internal InfoSlave Info
        {
            get { return MyInfoSlave; }
        }

        internal ProcessDataSlave ProcessData
        {
            get { return MyProcess; }
        }

        internal MailBoxs MailBox
        {
            get { return MyMailBox; }
        }

        /// <summary>
        /// Rebuilds a DC node's four children from the DCcs in its Tag so that edited values show;
        /// a null node or one without a DCcs Tag is left untouched. Clearing first keeps the labels
        /// from doubling, and the order matches AddDC.
        /// </summary>
        public void UpdateDCNode(TreeNode n)
        {
            if (n == null)
            {
                return;
            }
            if (n.Tag == null)
            {
                return;
            }
            if (!(n.Tag is DCcs))
            {
                return;
            }

            DCcs Dc = n.Tag as DCcs;
            n.Nodes.Clear();
            n.Nodes.Add("ReferenceClock", "ReferenceClock = " + Dc.ReferenceClock, 4, 4);
            n.Nodes.Add("CycleTime0", "CycleTime0 = " + Dc.CycleTime0, 4, 4);
            n.Nodes.Add("CycleTime1", "CycleTime1 = " + Dc.CycleTime1, 4, 4);
            n.Nodes.Add("ShiftTime", "ShiftTime = " + Dc.ShiftTime, 4, 4);
        }
    }


}
