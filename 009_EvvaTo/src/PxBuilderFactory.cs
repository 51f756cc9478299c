/*
 * Maps configuration names to build-stage workers: a code type to a compiler, a CPU type to a
 * linker and a framework type to an exporter. Names are upper-cased with the invariant culture
 * before matching, so case does not matter. For the compiler and the linker, a null, empty or
 * unknown name yields null, which Generate treats as a failed build.
 */
using System;

using EvvaTo.Compilers.VTB;
using EvvaTo.Linkers.ColdFire;
using EvvaTo.Linkers.Arm;
using EvvaTo.Exporters.DotNET;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;


namespace EvvaTo
{
	public class PxBuildCompilerFactory
	{
		/// <summary>
		/// A null or empty name, or any name other than VTB, gives null.
		/// </summary>
		internal static IPxCompiler CreateCompiler([SuppressMessage("Microsoft.Design", "CA1062:Convalidare gli argomenti dei metodi pubblici", MessageId = "0")] string name)
		{
			if (string.IsNullOrEmpty(name)) return null;

			var t = name.ToUpper(CultureInfo.InvariantCulture);
			switch (t)
			{
				case "VTB":
					return new VTBCompiler();
			}

			return null;
		}

	}

	public class PxBuildLinkerFactory
	{
		internal static IPxLinker CreateLinker([SuppressMessage("Microsoft.Design", "CA1062:Convalidare gli argomenti dei metodi pubblici", MessageId = "0")] string name)
		{
			if (string.IsNullOrEmpty(name)) return null;

			switch (name.ToUpper(CultureInfo.InvariantCulture))
			{
				case "COLDFIRE":
					return new ColdFireLinker();
				case "ARM":
					return new ArmLinker();
				default:
					break;
			}
			return null;
		}
	}

	public class PxBuildExporterFactory
	{
		/// <summary>
		/// Unlike the other factories, an unknown non-empty type falls back to
		/// PxDotNET35FrameworkGenerator, so only a null or empty type gives null.
		/// </summary>
		internal static IPxExporter CreateExporter([SuppressMessage("Microsoft.Design", "CA1062:Convalidare gli argomenti dei metodi pubblici", MessageId = "0")] string typ, string ver)
		{
			if (string.IsNullOrEmpty(typ)) return null;

			switch (typ.ToUpper(CultureInfo.InvariantCulture))
			{
				case "CSHARPPC": return new PxDotNET35FrameworkGenerator();
				case "CSHARPCE": return new PxDotNETCF20FrameworkGenerator();

				default:
					break;
			}

			return new PxDotNET35FrameworkGenerator();
		}
	}
}
