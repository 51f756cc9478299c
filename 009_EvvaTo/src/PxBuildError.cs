/*
 * Holds one build diagnostic: number, message, code, extra text and line, fixed at construction
 * and exposed read-only. PxBuildErrorList is the list type the build stages fill.
 */
using System.Collections.Generic;

namespace EvvaTo
{
	public class PxBuildError
	{
		private string m_Error;
		private string m_Code;
		private string m_AddInfo;
		private int m_Nline;
		private int m_ErrorNumber;

		/// <summary>
		/// The argument order differs from the field order. Memory errors pass the task name as
		/// AddInfo, with number and line set to 0.
		/// </summary>
		public PxBuildError(int ErrorNumber, string Err, string Code, string AddInfo, int Line) 
		{
			m_Error = Err;
			m_Nline = Line;
			m_Code = Code;
			m_AddInfo = AddInfo;
			m_ErrorNumber = ErrorNumber;
		}

		public string AddInfo
		{
			get { return m_AddInfo; }
		}

		public string Error
		{
			get{return m_Error;}
		}

		public string Code
		{
			get{return m_Code;}
		}

		public int Nline
		{
			get{return m_Nline;}
		}

		public int ErroNumber
		{
			get{return m_ErrorNumber;}
		}


	}

	public class PxBuildErrorList : List<PxBuildError> 
	{
		public PxBuildErrorList() : base() { }
	}
}
