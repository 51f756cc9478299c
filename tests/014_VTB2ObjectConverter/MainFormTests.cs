/*
 * Drives MainForm end to end on a temporary folder tree and checks the XML object files it writes,
 * then checks LinesList and VTBObjectImporter on single blocks. The form test fills a source .mco,
 * a .vco and a bitmap, checks a category, clicks Convert, and polls a private worker field until
 * the background run ends. It then reads the log and the output files.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using VTB2.Core.Services.Objects;
using VTB2ObjectConverter;
using Xunit;

namespace VTB2.Tests.ObjectConverter
{
	public class MainFormTests
	{
		/// <summary>
		/// Three #CODICE# blocks: one with a property block referencing pompa.bmp, one plain, and a
		/// third whose name line starts with '$', so its name is empty and the log reports it as
		/// object 3.
		/// </summary>
		const string Vco = "intestazione\r\n#CODICE#\r\nOggetto pompa\r\nPompa-A/B $Rev 1.2\r\n#PROPRIETA#\r\nP16=0,pompa.bmp\r\n#END PROPRIETA#\r\nA := B + 1;\r\n"
			+ "#CODICE#\r\nOggetto valvola\r\nValvola $Rev 2.0\r\nC := 0;\r\n#CODICE#\r\nsenza nome\r\n$Rev 1.0\r\n";

		/// <summary>
		/// The checked category's .vco becomes one file per valid block in the typed destination
		/// (group and file folders); the block with no name is reported and skipped.
		/// </summary>
		[Theory]
		[InlineData("1", "Pompa_A_B", "Name", "Pompa_A_B")]
		[InlineData("2", "Pompa_A_B.VCO", "ObjectType", "Pompa-A/B")]
		public void ConvertsCheckedCategory(string target, string file, string nameNode, string name)
		{
			// A unique folder per run keeps the two theory cases apart.
			string dir = Path.Combine(Path.GetTempPath(), "vtb2conv" + Guid.NewGuid().ToString("N"));
			string src = Path.Combine(dir, "src"), dest = Path.Combine(dir, "dest");
			Directory.CreateDirectory(src);
			File.WriteAllText(Path.Combine(src, "Motori.mco"), "$Rev: 3 $\r\n$AppPath$/Oggetti/Pompe.vco\r\n");
			// .mco entries are upper-cased, and Mono's File.Exists keeps to the case
			File.WriteAllText(Path.Combine(src, "POMPE.VCO"), Vco);
			using (Bitmap bmp = new Bitmap(4, 4))
				bmp.Save(Path.Combine(dir, "pompa.bmp"), ImageFormat.Bmp);

			string log;
			using (MainForm form = new MainForm())
			{
				form.SourceFolder = src;
				form.ImageFolder = dir;
				// With target "1" the file is named by the sanitized name under Name; with "2" it
				// gets a .VCO extension and ObjectType keeps the raw "Pompa-A/B".
				form.TargetVersion = target;
				form.NoCreateObjectFolder = false;
				form.Show();
				TreeNode category = ((TreeView)form.Controls["tvSourceObjects"]).Nodes[0];
				Assert.Equal(new[] { "Motori", "POMPE.VCO" }, new[] { category.Text, category.Nodes[0].Text });
				category.Checked = true;
				form.Controls["tbVTBObjectDestinationFolder"].Text = dest;
				((Button)form.Controls["btnConvert"]).PerformClick();
				// The run happens on a worker, so the test polls _worker for up to 600 × 50 ms =
				// 30 s. DoEvents lets UI-thread callbacks run and clear it.
				FieldInfo worker = typeof(MainForm).GetField("_worker", BindingFlags.NonPublic | BindingFlags.Instance);
				for (int i = 0; i < 600 && worker.GetValue(form) != null; i++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				// The log is read before the form is disposed.
				log = form.Controls["tbCopyTask"].Text;
			}

			Assert.Contains("Nome oggetto 3 non valido", log);
			string outDir = Path.Combine(dest, "Motori", "POMPE");
			// Only blocks 1 and 2 are written; block 3 is skipped.
			Assert.Equal(2, Directory.GetFiles(outDir).Length);
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(outDir, file));
			XmlElement obj = doc.DocumentElement;
			Assert.Equal(name, obj[nameNode].InnerText);
			Assert.Equal("1.2", obj["Version"].InnerText);
			Assert.Equal(0xFF, Convert.FromBase64String(obj["Image"].InnerText)[0]);
			Assert.Contains("A := B + 1;", obj["Code"].InnerText);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// A third line with no '$' names no object, as for the importer, so the run reports the
		/// block and goes on instead of stopping.
		/// </summary>
		[Fact]
		public void BlockWithoutDollarHasNoName()
		{
			Assert.Equal(string.Empty, new LinesList { "#CODICE#", "x", "Pompa" }.ObjectName);
		}

		[Fact]
		public void ImporterRefusesBlockWithoutName()
		{
			VTBObjectImporter importer = new VTBObjectImporter();
			// Both an empty name before " $Rev" and a block without a third line make ImportObject
			// return null.
			Assert.Null(importer.ImportObject(new VTBObjectDefs { "#CODICE#", "x", " $Rev 1.0" }));
			Assert.Null(importer.ImportObject(new VTBObjectDefs { "#CODICE#", "x" }));
		}

		[Fact]
		public void ImporterSplitsPropertiesFromCode()
		{
			// The lines between the PROPRIETA markers should land in Properties and not in Code.
			VTBObject obj = new VTBObjectImporter().ImportObject(new VTBObjectDefs { "#CODICE#", "x", "Pompa $Rev 1", "#PROPRIETA#", "P1=3", "#END PROPRIETA#", "A := 1;" });
			string path = Path.GetTempFileName();
			obj.Save(path, "");
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			File.Delete(path);
			Assert.Equal("P1=3", doc.DocumentElement["Properties"].InnerText);
			Assert.DoesNotContain("P1=3", doc.DocumentElement["Code"].InnerText);
		}
	}
}
