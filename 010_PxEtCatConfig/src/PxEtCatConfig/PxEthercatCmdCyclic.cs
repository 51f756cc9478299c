/*
 * String-valued record for one cyclic command, with settable address, length, count, offset and
 * comment fields and a State list that grows through AddState.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{

	internal class PxEthercatCmdCyclic	
	{
		string[]	m_State;
		public string	Adp		{get {return m_Adp;		}set {m_Adp = value;		}}
		public string	Ado		{get {return m_Ado;		}set {m_Ado = value;		}}		
		public string	DataLength	{get {return m_DataLength;	}set {m_DataLength = value;	}}

        public string   Cmd         { get { return m_Cmd; } set { m_Cmd = value; } }
        public string   Cnt         { get { return m_Cnt; } set { m_Cnt = value; } }        
		public string	InputOffs	{get {return m_InputOffs;	}set {m_InputOffs = value;	}}        
		public string	OutputOffs	{get {return m_OutputOffs;	}set {m_OutputOffs = value;	}}        
        public string   Addr        {get {return m_Addr;        }set {m_Addr = value;       }}        
		/// <summary>
		/// Grows the array by one per call, copying the old entries, so State stays null until the
		/// first call and afterwards keeps insertion order.
		/// </summary>
		public void	AddState (string	Value)
		{
			if (m_State == null)
			{
				m_State = new string[1];
				m_State[0] = Value;
				return ;
			}
			string[]	NewStr = new string[m_State.Length + 1];
			m_State.CopyTo(NewStr,0);
			NewStr[NewStr.Length - 1] = Value;
			m_State = new string[NewStr.Length];
			NewStr.CopyTo(m_State,0);
		}
		/// <summary>
		/// Returns the stored array itself, not a copy, so changes made through it by a caller show
		/// here.
		/// </summary>
		public string[]	State	{get {return m_State;}}
		public string	Comment	{get {return m_Comment;}set {m_Comment = value;}}
		string	m_Comment;

        string m_Cmd;
        
        string m_Addr;
		string	m_Adp	;
		string	m_Ado	;
		
		string	m_DataLength;

        string m_Cnt;
		string	m_InputOffs;
		string	m_OutputOffs;		
	}
}
