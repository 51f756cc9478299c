using System;
using System.Threading;
using Velrazo.Core.Diagnostics;

namespace VTB2.Core.Services.Utils
{
	/// <summary>
	/// Runs an external tool on its own thread
	/// </summary>
	public class VTBProcessLauncher
	{
		private Thread _thread;

		public void Start(string file, string args) {
			PxProcess proc = new PxProcess();
			_thread = new Thread(() => proc.RunExecutable(file, args));
			_thread.Start();
		}

		public void WaitForExit() {
			if (_thread != null)
				_thread.Join();
		}
	}
}
