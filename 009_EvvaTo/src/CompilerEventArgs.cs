/*
 * Wraps the text of one compiler notification; the parameterless form carries an empty message.
 */
using System;

namespace EvvaTo
{
	public class CompilerEventArgs : EventArgs
	{
		public CompilerEventArgs() : this("") { }
		public CompilerEventArgs(string msg)
		{
			Message = msg;
		}

		public string Message { get; set; }
	}
}
