/*
 * Settings for the framework export stage, stored as the FrameworkData element of the build
 * configuration. FrameworkType and FrameworkVersion pick the exporter, and Enable, ClassName, type
 * and version appear in the verbose dump.
 */
namespace EvvaTo
{
	public class PxBuildFrameworkData
	{
		public PxBuildFrameworkData() { }

		public bool Enable { get; set; }
		public string FrameworkType { get; set; }
		public string CompileDir { get; set; }
		public string SolutionName { get; set; }
		
		public string TemplateFile { get; set; }
		public string FunctionFile { get; set; }
		public string ClassName { get; set; }
		public string TargetFunctionFile { get; set; }
		
		public string FrameworkName { get; set; }
		public string FrameworkVersion { get; set; }
		public string FrameworkInstallPath { get; set; }
	}
}
