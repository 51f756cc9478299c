/*
 * Runs a two-stage link for an ARM target and reports progress through four events. Link first
 * runs a PxArmCod32Net pass whose Scanner must return zero, then a Build pass whose Compila must
 * return true. If either stage fails or anything throws, LinkFailed is raised and Link returns
 * false; otherwise LinkTeminated is raised and it returns true. Errors and Warnings are emptied at
 * the start of every Link.
 */
using System;
using EvvaTo.Utility;

namespace EvvaTo.Linkers.Arm
{
	public class ArmLinker : IPxLinker, IPxLinkVerbose, IPxVerbose
	{
        /// <summary>
        /// Defaults to a PxBuildVerbose instance; Link replaces it only when a non-null sink is
        /// passed, so passing null keeps the previous sink.
        /// </summary>
        IPxVerbose _verb = new PxBuildVerbose();

        public PxBuildErrorList _logs = new PxBuildErrorList();
		public PxBuildErrorList Logs
		{
			get { return _logs; }
		}
		public PxBuildErrorList _errors = new PxBuildErrorList();
		public PxBuildErrorList Errors
		{
			get { return _errors; }
		}
		public PxBuildErrorList _warnings = new PxBuildErrorList();
		public PxBuildErrorList Warnings
		{
			get { return _warnings; }
		}
		public void SetMessage(string msg)
		{
		}
		public void AddError(int errNumber, string msg)
		{
			// The entry gets two empty strings and -1 for the other PxBuildError arguments.
			PxBuildError myErr = new PxBuildError(errNumber, msg, "", "", -1);
			Errors.Add(myErr);
		}
		public void AddWarning(int errNumber, string msg)
		{
			PxBuildError myErr = new PxBuildError(errNumber, msg, "", "", -1);
			Warnings.Add(myErr);
		}
		public bool Link(PxBuildFileManager cfg, IPxVerbose verb)
		{
            if (verb != null)
                _verb = verb;

			// A single args object is reused for every event, so a handler that keeps a reference
			// sees its Message change as linking goes on.
			LinkEventArgs e = new LinkEventArgs();

			e.Message = "--- Link for target ARM ---\n";
			this.RaiseLinkStarting(e);
			
            // Clearing happens after LinkStarting is raised, so a handler on that event still sees
            // the previous run's errors and warnings.
            Errors.Clear();
			Warnings.Clear();
			bool res = true;
			try
			{
				PxArmCod32Net path1 = new PxArmCod32Net();
				e.Message = "Start linking...";
				this.RaiseLinkMessage(e);
                // The linker passes itself as verbose sink so scanner errors land in Errors and
                // Warnings, which are cleared just before; any error counted fails the link.
                path1.Verbose = this;
				if (path1.Scanner(cfg) != 0)
				{
					e.Message = "Failed\n";
					this.RaiseLinkFailed(e);
					return false;
				}
				e.Message = "Ok\n";
				this.RaiseLinkMessage(e);

				Build path2 = new Build();
				e.Message = "Start build target file...";
				this.RaiseLinkMessage(e);
				if (!path2.Compila(cfg))
				{
					e.Message = "Failed\n";
					this.RaiseLinkFailed(e);
					return false;
				}
				// This success text stays in e and is what LinkTeminated handlers receive.
				e.Message = "Ok\n";
			}
			catch (Exception ex)
			{
				// The exception's message becomes the LinkFailed text; the early returns above
				// raise LinkFailed themselves and never reach this block.
				e.Message = ex.Message;
				res = false;
			}


			if (!res)
			{
				this.RaiseLinkFailed(e);
				return res;
			}

			this.RaiseLinkTeminated(e);
			return res;
		}

		#region LinkStarting
		public event LinkStarting LinkStarting;

		/// <summary>
		/// Each Raise method checks for subscribers first, because invoking an event with no
		/// handlers would throw.
		/// </summary>
		private void RaiseLinkStarting(LinkEventArgs e)
		{
			if (this.LinkStarting != null)
				this.LinkStarting(this, e);
		}
		#endregion

		#region LinkMessage
		public event LinkMessage LinkMessage;

		private void RaiseLinkMessage(LinkEventArgs e)
		{
			if (this.LinkMessage != null)
				this.LinkMessage(this, e);
		}
		#endregion

		#region LinkTeminated
		public event LinkTeminated LinkTeminated;

		private void RaiseLinkTeminated(LinkEventArgs e)
		{
			if (LinkTeminated != null)
				LinkTeminated(this, e);
		}
		#endregion

		#region LinkFailed
		public event LinkFailed LinkFailed;

		private void RaiseLinkFailed(LinkEventArgs e)
		{
			if (LinkFailed != null)
				LinkFailed(this, e);
		}
		#endregion
	}
}
