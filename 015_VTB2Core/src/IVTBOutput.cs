using System;

namespace VTB2.Core
{
	/// <summary>
	/// Kind of a printed message
	/// </summary>
	public enum OutputType
	{
		Normal,
		Warning,
		Error
	}

	/// <summary>
	/// Output panel where the core libraries print their messages
	/// </summary>
	public interface IVTBOutput
	{
		void Clear();
		void HidePanel();
		void ShowPanel();
		void PrintLine(string text);
		void PrintLine(string text, OutputType typ);
		void PrintLine(string text, bool append);
		void PrintLine(string text, bool append, OutputType typ);
		void PrintText(string text);
		void PrintText(string text, OutputType typ);
		void PrintText(string text, bool append);
		void PrintText(string text, bool append, OutputType typ);
	}
}
