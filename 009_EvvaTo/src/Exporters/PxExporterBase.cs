/*
 * A base exporter implementing IPxExporter whose virtual Init and Build ignore their arguments and
 * return true, so subclasses override them to do real work. Subclasses report progress through the
 * protected Raise methods, each of which invokes its event only when it has subscribers. The
 * constructor gives _verb a PxBuildVerbose, while _cfg stays unassigned here for subclasses to
 * set.
 */
using System;

using EvvaTo.Exporters;

namespace EvvaTo.Exporters
{
    public class PxExporterBase : IPxExporter
    {
        #region Contructors
        public PxExporterBase()
        {
            this._verb = new PxBuildVerbose();
        }
        #endregion

        #region IPxExpoter Members

		public virtual bool Init(PxBuildFileManager cfg, IPxVerbose verb) {
			return true;
		}

		public virtual bool Build(IPxVerbose verb) {
			return true;
		}

        #endregion

        #region Events -Delegate-

        public event BuildExported BuildExported;
        protected void RaiseBuildExported(BuildEventArgs e)
        {
            if (this.BuildExported != null) BuildExported(this, e);
        }
        public event BuildExportFailed BuildExportFailed;
        protected void RaiseBuildExportFailed(BuildEventArgs e)
        {
            if (this.BuildExportFailed != null) BuildExportFailed(this, e);
        }
        public event BuildExporting BuildExporting;
        protected void RaiseBuildExporting(BuildEventArgs e)
        {
            if (this.BuildExporting != null) BuildExporting(this, e);
        }
        #endregion    
        #region Private members
        protected PxBuildFileManager _cfg;

        protected IPxVerbose _verb;
        #endregion
    }
}
