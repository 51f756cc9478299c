using System;
using System.Windows.Forms;

namespace VTB2ObjectConverter
{
	/// <summary>
	/// Start of the program: runs the main window.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
