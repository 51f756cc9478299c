/*
 * Wraps the text of one linker notification; it is empty when built without arguments.
 */
using System;

namespace EvvaTo
{
	public class LinkEventArgs : EventArgs
	{
		public LinkEventArgs() : this("") { }
		public LinkEventArgs(string msg)
		{
			Message = msg;
		}

		public string  Message { get; set; }
	}
}
