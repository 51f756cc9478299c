/*
 * Compiles a generated C# source file into a library for the .NET Compact Framework on Windows CE,
 * finding the framework's System.dll through the registry. CompilaDll picks a registry prefix from
 * the host Windows version. It then reads the install root of the v2.0 or v3.5 Compact Framework,
 * depending on the shared _ceTarget setting, and prefers a WindowsCE subfolder when one exists. A
 * missing key or an empty install path raises BuildExportFailed and stops before compiling.
 * Otherwise the build ends with BuildExportFailed or BuildExported, as in the desktop generator.
 */
using System;
using Microsoft.Win32;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace EvvaTo.Exporters.DotNET
{
    public class PxDotNETCF20FrameworkGenerator: PxDotNETFrameworkGenerator
    {
        #region Constants strings
        /// <summary>
        /// Both prefixes end with a backslash because the framework subkey path is appended to them
        /// directly in CompilaDll.
        /// </summary>
        private string _toWin7RegKey = @"SOFTWARE\Microsoft\";
        private string _fromWin7RegKey = @"SOFTWARE\Wow6432Node\Microsoft\";
        #endregion

        public PxDotNETCF20FrameworkGenerator()
        {
        }

        #region PxDotNETExporter members
        /// <summary>
        /// Set to one of the two prefixes at the start of every CompilaDll call, so a value left
        /// over from an earlier call has no effect.
        /// </summary>
        private string _regKeyBase = string.Empty;

        protected override void CompilaDll(string srcFile)
        {
            this.RaiseBuildExporting(new BuildEventArgs("Start build exported library for WindowsCE..."));
            // prima di tutto controlliamo il sistema operativo per trovare la corretta
            // chiave di registro.
            // Windows 7 : Windows NT versione 6.1
            Version ver = Environment.OSVersion.Version;
            int majorVer = ver.Major;
            int minorVer = ver.Minor;
            _regKeyBase = this._toWin7RegKey;

            // Versions 6.1 and later take the Wow6432Node prefix: 6.0 keeps SOFTWARE\Microsoft\,
            // while 6.1 or 10.0 switch to SOFTWARE\Wow6432Node\Microsoft\.
            if ((majorVer > 6) || ((majorVer == 6) && (minorVer >= 1)))
            {
                // windows 7, cambiamo la chiave
                _regKeyBase = this._fromWin7RegKey;
            }

            // No CompilerVersion option is passed here, so the provider's default compiler runs;
            // the Compact Framework is targeted only through the System.dll path that gets
            // referenced.
            CodeDomProvider objCodeDomProvider = new CSharpCodeProvider();
            string sSourceFile = srcFile; // file di build
            string sTargetDll = PrendiNomeDll(sSourceFile); // dll da costruire, nome senza estensione

            CompilerParameters objCPCompilerParameters = new CompilerParameters();
            objCPCompilerParameters.GenerateExecutable = false;

            // Register the registry key to read from
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey regKeyNETCF;
            string rPath = string.Empty; // sottochiave

            string Cf35InstallPath = string.Empty;

            // Only the exact value "v20" selects the 2.0 key; any other _ceTarget value, null
            // included, falls through to the 3.5 key.
            if (PxDotNETFrameworkGenerator._ceTarget == "v20")
            {
                rPath = _regKeyBase + @".NETCompactFramework\v2.0.0.0\InstallRoot";

                regKeyNETCF = localMachine.OpenSubKey(rPath);
                if (regKeyNETCF == null)
                {
                    this.RaiseBuildExportFailed(new BuildEventArgs("Target framework " + PxDotNETFrameworkGenerator._ceTarget + " non installato"));
                    return;
                }

                // GetValue with an empty name reads the key's default value, which is taken as the
                // framework's install root folder.
                Cf35InstallPath = (string)regKeyNETCF.GetValue("");
            }
            else
            {
                rPath = _regKeyBase + @".NETCompactFramework\v3.5.0.0\InstallRoot";

                regKeyNETCF = localMachine.OpenSubKey(rPath);
                if (regKeyNETCF == null)
                {
                    this.RaiseBuildExportFailed(new BuildEventArgs("Target framework " + PxDotNETFrameworkGenerator._ceTarget + " non installato"));
                    return;
                }

                Cf35InstallPath = (string)regKeyNETCF.GetValue("");
            }

            // A key that exists but has no default value, or an empty one, is treated the same as
            // a framework that is not installed.
            if (string.IsNullOrEmpty(Cf35InstallPath))
            {
                this.RaiseBuildExportFailed(new BuildEventArgs("Target framework " + PxDotNETFrameworkGenerator._ceTarget + " non installato"));
                return;
            }

            // nuova directory va dentro la root del Framework 3.5
            string Cf35WindowsCEFrameworkPath =
                System.IO.Path.Combine(Cf35InstallPath, "WindowsCE");

            // If the WindowsCE subfolder is absent, the install root string is kept exactly as
            // read from the registry, and System.dll is appended to it directly below.
            if (System.IO.Directory.Exists(Cf35WindowsCEFrameworkPath))
            {
                // ok esiste la directory totalmente compatibile con il framework 2.0
                // si puo' utilizzare quella per la compilazione
                Cf35InstallPath = Cf35WindowsCEFrameworkPath +
                    System.IO.Path.DirectorySeparatorChar;
            }

            objCPCompilerParameters.ReferencedAssemblies.Add(Cf35InstallPath + "System.dll");
            objCPCompilerParameters.OutputAssembly = sTargetDll;
            // The trailing space matters because the next line appends the define switch to this
            // string; without it the two options would run together. /checked- turns off overflow
            // checking, and the defines make TRACE and WindowsCE available to #if in the source.
            objCPCompilerParameters.CompilerOptions = "/optimize /checked- ";
            objCPCompilerParameters.CompilerOptions += "/define:TRACE;WindowsCE ";

            CompilerResults objCompilerResults = null;

            try
            {
                // As in the desktop generator, an exception here is reported with its message and
                // ends the build without reading the results.
                objCompilerResults = objCodeDomProvider.CompileAssemblyFromFile(objCPCompilerParameters,
                    new string[] { sSourceFile });
            }
            catch (Exception ex)
            {
                this.RaiseBuildExportFailed(new BuildEventArgs("Failed\n" + ex.Message + "\n"));
                return;
            }

            // An error in Errors fails the build, and every entry is listed with its source line;
            // warnings alone do not.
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
