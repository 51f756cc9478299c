/*
 * Keeps cyclic command records in a list and mirrors each one into the MainCtrl configuration
 * tree. The constructor adds a top-level "Cyclic" node. Each AddCyclicStru call then appends a
 * "Cmd" child tagged with the record, holding one leaf per State entry followed by text leaves for
 * Comment and each address, length and offset field.
 */
using System.Collections.Generic;

namespace PxEtCatConfig
{
	internal class CyclicCs	
	{
		MainCtrl	MyForm;
		IList<PxEthercatCmdCyclic>	MyCyclic	= new List<PxEthercatCmdCyclic>	();		
		public	CyclicCs	(MainCtrl My)
		{
			MyForm = My;
			MyForm.ActualConfig.Nodes.Add("Cyclic","Cyclic",11,11);			
		}		
		public	void AddCyclicStru	(PxEthercatCmdCyclic My)
		{
			MyCyclic.Add (My);						
			int	Idx = MyCyclic.Count - 1;
			// Both indexes assume the "Cyclic" node is the last top-level node and that its
			// children were created only here, one per stored record, so Idx names the child just
			// added.
			int	IdxCyclic = MyForm.ActualConfig.Nodes.Count - 1;
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes.Add("Cmd","Cmd",12,12).Tag = My;
            if (My.State != null)
            {
                for (int i = 0; i < My.State.Length; i++)
                {
                    MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("State", "State = " + My.State[i], 4, 4);
                }
            }
            MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("Comment", "Comment = " + My.Comment, 4, 4);
			
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("Cmd","Cmd = " + My.Cmd,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("Addr","Addr = " + My.Addr,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("Ado","Ado = " + My.Ado,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("Adp","Adp = " + My.Adp,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("DataLength","DataLength = " + My.DataLength,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("Cnt","Cnt = " + My.Cnt,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("InputOffs","InputOffs = " + My.InputOffs,4,4);
			MyForm.ActualConfig.Nodes[IdxCyclic].Nodes[Idx].Nodes.Add("OutputOffs","OutputOffs = " + My.OutputOffs,4,4);
		}
		public	IList<PxEthercatCmdCyclic> Cyclic	
		{get{return MyCyclic;}}
	}
}
