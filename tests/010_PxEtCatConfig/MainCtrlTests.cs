using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using PxEtCatConfig;
using PxEtCatConfig.Editors;
using Xunit;

namespace VTB2.Tests.EtCat
{
	public class MainCtrlTests
	{
		const string KeyName = @"HKEY_CURRENT_USER\Software\Velrazo\VTB\CfgEthCat";

		/// <summary>
		/// The README's sample network, found from the test's folder upwards.
		/// </summary>
		static string Sample()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
			{
				string f = Path.Combine(d.FullName, "examples", "project", "etcat_sample.xml");
				if (File.Exists(f))
					return f;
			}
			throw new FileNotFoundException("etcat_sample.xml");
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// A MainCtrl on a shown form, as in MainForm: the tree selects nodes only with a handle.
		/// </summary>
		static MainCtrl Shown(Form host)
		{
			MainCtrl ctrl = new MainCtrl();
			host.Controls.Add(ctrl);
			host.Show();
			ctrl.LoadXml(Sample());
			return ctrl;
		}

		static string[] Texts(TreeNodeCollection nodes)
		{
			return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}

		/// <summary>
		/// Import shows the master, the slave with mailbox and the one without, and each node opens
		/// its page with its data.
		/// </summary>
		[Fact]
		public void LoadShowsEveryNodeAndItsPage()
		{
			using (Form host = new Form())
			{
				MainCtrl ctrl = Shown(host);
				TreeView tree = Find<TreeView>(ctrl, "ActualConfig");
				PxPager pager = Find<PxPager>(ctrl, "pxPager");
				Assert.Equal(new[] { "Master", "Slave (Drive)", "Slave (IO)", "Cyclic", "Inputs", "Outputs" }, Texts(tree.Nodes));
				Assert.Equal(new[] { "Info", "ProcessData", "Mailbox", "InitCmds", "DC" }, Texts(tree.Nodes[1].Nodes));
				Assert.Equal(new[] { "Info", "ProcessData", "InitCmds" }, Texts(tree.Nodes[2].Nodes));
				Assert.Single(tree.Nodes[2].Nodes[2].Nodes);

				tree.SelectedNode = tree.Nodes[0];
				Assert.IsType<MasterPage>(pager.CurrentPage);
				tree.SelectedNode = tree.Nodes[0].Nodes[1].Nodes[0];
				Assert.IsType<InitCmdPage>(pager.CurrentPage);
				Assert.Equal("1100", Find<TextBox>(pager, "hexData").Text);
				Assert.Equal("set device state to INIT", Find<TextBox>(pager, "tbComment").Text);
				tree.SelectedNode = tree.Nodes[1].Nodes[2].Nodes[3].Nodes[0];
				Assert.Equal("24672", Find<TextBox>(pager, "hexIndex").Text);
				Assert.Equal("09", Find<TextBox>(pager, "hexData").Text);
				tree.SelectedNode = tree.Nodes[4].Nodes[1];
				Assert.IsType<VariablePage>(pager.CurrentPage);
				Assert.Equal("Drive_Actual_Velocity", Find<TextBox>(pager, "tbName").Text);
				tree.SelectedNode = tree.Nodes[1].Nodes[4];
				Assert.IsType<DCPage>(pager.CurrentPage);
				Assert.Equal("0", Find<TextBox>(pager, "tbShiftTime").Text);
				tree.SelectedNode = tree.Nodes[2].Nodes[0];
				Assert.IsType<NullPage>(pager.CurrentPage);
			}
		}

		/// <summary>
		/// Started as the IDE starts it (project path and TAU in the registry), a renamed variable
		/// and a changed DC shift time end up in the saved .PxE and .xml, with the registry's TAU.
		/// </summary>
		[Fact]
		public void SaveWritesEditsWithRegistryTau()
		{
			string dir = Path.Combine(Path.GetTempPath(), "etcat" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.Copy(Sample(), Path.Combine(dir, "plant.xml"));
			Registry.SetValue(KeyName, "VTB", Path.Combine(dir, "plant.pxp"));
			Registry.SetValue(KeyName, "TAU", "1");
			try
			{
				using (MainForm form = new MainForm(new string[0]))
				{
					MainCtrl ctrl = (MainCtrl)form.Controls["mainCtrl"];
					ctrl.ShowSaveMessage = false;
					form.Show();
					TreeView tree = Find<TreeView>(ctrl, "ActualConfig");
					tree.SelectedNode = tree.Nodes[4].Nodes[1];
					Find<TextBox>(ctrl, "tbName").Text = "Speed";
					tree.SelectedNode = tree.Nodes[1].Nodes[4];
					Assert.Equal("Name = Speed", tree.Nodes[4].Nodes[1].Nodes[0].Text);
					Find<TextBox>(ctrl, "tbShiftTime").Text = "5000";
					ctrl.SaveCfg(null);
				}
			}
			finally
			{
				// What the program writes on close.
				Registry.SetValue(KeyName, "VTB", "");
				Registry.SetValue(KeyName, "TAU", -1);
			}

			string pxe = File.ReadAllText(Path.Combine(dir, "plant.PxE"));
			// Drive: DC cycle time 1 ms (0x0F4240 ns) from TAU, shift time 5000 (0x1388).
			Assert.Contains(",0x1C,0x0,0x0,0x10,0x80,0x0,0x80,0x10,0x80,0x0,0x14,0x0,0x40,0x42,0xF,0x0,0x0,0x0,0x0,0x0,0x88,0x13,0x0,0x0,\n", pxe);
			Assert.Contains("\r\n0x15,0x0,0x2,0x0,0x10,0x0,0x5,0xE9,0x3,0xA0,0x9,0x3,0x0,0x8,0x0,0x40,0x42,0xF,0x0,0x0,0x0,0x0,0x0,\r\n", pxe);
			Assert.Contains("#VAR_INPUT#\r\nIO_Inputs As uint\r\nSpeed As int\r\nDrive_Status_Word As uint\r\n#ENDVAR_INPUT#", pxe);
			Assert.Contains("#DIMENSION#\r\n64\r\n#END_DIMENSION#\r\n#CODE#\r\nec_process_data(12,65536,6,IO_Outputs()+0,IO_Inputs()+0,3)\r\n#ENDCODE#", pxe);

			XmlDocument xml = new XmlDocument();
			xml.Load(Path.Combine(dir, "plant.xml"));
			Assert.Equal("Speed", xml.SelectSingleNode("//Inputs/Variable[BitOffs='224']/Name").InnerText);
			Assert.Equal("5000", xml.SelectSingleNode("//Slave/DC/ShiftTime").InnerText);
			Assert.Equal("1", xml.SelectSingleNode("//CustomConfig/TAU").InnerText);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// A TAU that the IDE writes with a leading comma keeps its digits.
		/// </summary>
		[Fact]
		public void RegistryTauWithLeadingCommaKeepsItsDigits()
		{
			Registry.SetValue(KeyName, "VTB", "");
			Registry.SetValue(KeyName, "TAU", ",5");
			try
			{
				using (MainForm form = new MainForm(new string[0]))
					Assert.Equal(0.5, PxEtCatSettings.Instance.VTBTau);
			}
			finally
			{
				Registry.SetValue(KeyName, "TAU", -1);
			}
		}

		/// <summary>
		/// Outputs of type BYTE and UDINT are declared in the saved .PxE as inputs of those types are.
		/// </summary>
		[Theory]
		[InlineData("BYTE", "8", "IO_Outputs As char")]
		[InlineData("UDINT", "32", "IO_Outputs As long")]
		public void SaveDeclaresByteAndUdintOutputs(string type, string bits, string line)
		{
			string dir = Path.Combine(Path.GetTempPath(), "etcat" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			XmlDocument xml = new XmlDocument();
			xml.Load(Sample());
			XmlNode v = xml.SelectSingleNode("//Outputs/Variable[Name='IO.Outputs']");
			v["DataType"].InnerText = type;
			v["BitSize"].InnerText = bits;
			xml.SelectSingleNode("//Slave[Info/Name='IO']/ProcessData/Send/BitLength").InnerText = bits;
			xml.Save(Path.Combine(dir, "plant.xml"));
			using (Form host = new Form())
			using (Timer timer = new Timer())
			{
				MainCtrl ctrl = new MainCtrl();
				host.Controls.Add(ctrl);
				host.Show();
				ctrl.LoadXml(Path.Combine(dir, "plant.xml"));
				ctrl.ShowSaveMessage = false;
				// Closes the error message that a refused type opens.
				timer.Interval = 300;
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
						if (f != host)
							f.Close();
				};
				timer.Start();
				ctrl.SaveCfg(Path.Combine(dir, "plant"));
			}
			Assert.Contains("\r\n" + line + "\r\n", File.ReadAllText(Path.Combine(dir, "plant.PxE")));
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// A network without its ProcessImage section is reported when loaded, not shown half-loaded
		/// in silence.
		/// </summary>
		[Fact]
		public void LoadWithoutProcessImageShowsTheError()
		{
			string file = Path.Combine(Path.GetTempPath(), "etcat" + Guid.NewGuid().ToString("N") + ".xml");
			XmlDocument xml = new XmlDocument();
			xml.Load(Sample());
			XmlNode image = xml.SelectSingleNode("//ProcessImage");
			image.ParentNode.RemoveChild(image);
			xml.Save(file);
			List<string> shown;
			using (Form host = new Form())
			{
				MainCtrl ctrl = new MainCtrl();
				host.Controls.Add(ctrl);
				host.Show();
				shown = BoxesShownBy(host, () => ctrl.LoadXml(file));
			}
			File.Delete(file);
			Assert.Equal(new[] { "PxEtCatConfig" }, shown);
		}

		/// <summary>
		/// An output renamed to an input's name is refused with its message, and nothing is written.
		/// </summary>
		[Fact]
		public void SaveRefusesDuplicateName()
		{
			string path = Path.Combine(Path.GetTempPath(), "etcat" + Guid.NewGuid().ToString("N"));
			List<string> shown;
			using (Form host = new Form())
			{
				MainCtrl ctrl = Shown(host);
				TreeView tree = Find<TreeView>(ctrl, "ActualConfig");
				tree.SelectedNode = tree.Nodes[5].Nodes[0];
				Find<TextBox>(ctrl, "tbName").Text = "Drive_Status_Word";
				shown = BoxesShownBy(host, () => ctrl.SaveCfg(path));
			}
			Assert.Equal(new[] { "PxEtCatConfig" }, shown);
			Assert.False(File.Exists(path + ".PxE"));
		}

		/// <summary>
		/// Runs act and returns the titles of the message boxes it opens beside host, closing each.
		/// </summary>
		private static List<string> BoxesShownBy(Form host, Action act)
		{
			List<string> shown = new List<string>();
			using (Timer timer = new Timer())
			{
				timer.Interval = 300;
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
					{
						if (f != host)
						{
							shown.Add(f.Text);
							f.Close();
						}
					}
				};
				timer.Start();
				act();
			}
			return shown;
		}
	}
}
