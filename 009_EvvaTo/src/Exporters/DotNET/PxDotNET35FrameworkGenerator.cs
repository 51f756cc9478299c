/*
 * Compiles a generated C# source file into a class library for the desktop .NET Framework through
 * the CodeDom C# provider. Progress is reported through the events inherited from the exporter
 * base. CompilaDll first raises BuildExporting, then takes the compiler version from the
 * configuration and compiles. Each path that reaches the compiler ends by raising either
 * BuildExportFailed or BuildExported.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace EvvaTo.Exporters.DotNET
{
    public class PxDotNET35FrameworkGenerator : PxDotNETFrameworkGenerator
    {
        #region Contructors
        public PxDotNET35FrameworkGenerator()
            : base()
        {
        }
        #endregion
        #region PxDotNETExporter Members

        /// <summary>
        /// Gets the output assembly name by passing srcFile to PrendiNomeDll. Results are reported
        /// only through events, never through a return value, because compiler exceptions are
        /// caught and turned into a failure event.
        /// </summary>
        protected override void CompilaDll(string srcFile)
        {
            string msg = "Start build exported library for .NET " + _cfg.FrameworkData.FrameworkVersion + "...";
            this.RaiseBuildExporting(new BuildEventArgs(msg));

            string targetFramework = "v3.5";
            if (_cfg != null) targetFramework = _cfg.FrameworkData.FrameworkVersion;

            // The CompilerVersion provider option picks which C# compiler CodeDom runs, so a
            // configured value such as v3.5 selects that compiler instead of the provider's
            // default.
            CodeDomProvider objCodeDomProvider = new CSharpCodeProvider(
                 new Dictionary<string, string>{{ "CompilerVersion", targetFramework }} );

            string sSourceFile = srcFile; // file di build
            string sTargetDll = PrendiNomeDll(sSourceFile); // dll da costruire, nome senza estensione

            // Only System, System.Drawing and System.Windows.Forms are referenced, so generated
            // code that needs any other assembly fails here with compiler errors.
            CompilerParameters objCPCompilerParameters = new CompilerParameters();
            objCPCompilerParameters.GenerateExecutable = false;
            objCPCompilerParameters.ReferencedAssemblies.Add("System.dll");
            objCPCompilerParameters.ReferencedAssemblies.Add("System.Drawing.dll");
            objCPCompilerParameters.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            objCPCompilerParameters.OutputAssembly = sTargetDll;
            objCPCompilerParameters.CompilerOptions = "/optimize";
            CompilerResults objCompilerResults = null;

            try
            {
                // Any exception thrown by the compiler call is reported with its message and ends
                // the build, so objCompilerResults is never read while still null.
                objCompilerResults = objCodeDomProvider.CompileAssemblyFromFile(objCPCompilerParameters, new string[] { sSourceFile });
            }
            catch (Exception ex)
            {
                this.RaiseBuildExportFailed(new BuildEventArgs("Failed\n" + ex.Message + "\n"));
                return;
            }

            // An error in Errors fails the build and no success event is raised; every entry is
            // listed with its source line. Warnings alone do not fail it.
            if (objCompilerResults.Errors.HasErrors)
            {
                // errori di compilazione
                string errori = "Failed\n";
                foreach (CompilerError err in objCompilerResults.Errors)
                {
                    errori += "Error Line number "
                         + err.Line + ", Error Number: " + err.ErrorNumber + ", '" + err.ErrorText + ";" +
                        System.Environment.NewLine + "Line=" + GetLine(sSourceFile, err.Line) + System.Environment.NewLine + System.Environment.NewLine;
                }
                this.RaiseBuildExportFailed(new BuildEventArgs(errori));
                return;
            }
            this.RaiseBuildExported(new BuildEventArgs("Ok\n"));
        }
        #endregion


    }
}
