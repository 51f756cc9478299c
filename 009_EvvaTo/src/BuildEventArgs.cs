/*
 * Carries one build notification: the stage that sent it, its text, a numeric message type and,
 * for compile warnings, the warning list. Every constructor chains into the three-argument one, so
 * unset fields default to 0, "" and null.
 */
using System;

namespace EvvaTo
{
	public class BuildEventArgs : EventArgs
	{
		public BuildEventArgs() : this(0, "") { }
		public BuildEventArgs(int id) : this(id, "", 0) { }
		public BuildEventArgs(string msg) : this(0, msg, 0) { }
		public BuildEventArgs(int id, string msg) : this(id, msg, 0) { }
		public BuildEventArgs(int id, string msg, int msgType)
		{
			SenderId = id;
			Message = msg;
			MessageType = msgType;
			CompilerWarnings = null;
		}

		public int SenderId { get; set; }
		public string Message { get; set; }
		public int MessageType { get; set; }
		public PxBuildErrorList CompilerWarnings { get; set; }
	}
}
