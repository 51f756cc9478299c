/*
 * Shows a dialog that lists plugins by name. Selecting one fills a rich text box with its
 * assembly, its objects, author, URL, description and a load status. The list is filled only once,
 * in OnLoad, so PluginsData must be set before the form is shown; if it is null, the list stays
 * empty.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace Velrazo.Plugins
{
	public partial class PxPluginsManagerForm : Form
	{
		public PxPluginsManagerForm()
		{
			InitializeComponent();
		}

		private PxPluginDataCollection _pluginsData = null;
		public PxPluginDataCollection PluginsData { get { return _pluginsData; } set { _pluginsData = value; } }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (_pluginsData != null)
			{
				foreach (PxPluginData pl in _pluginsData)
				{
					lbPlugins.Items.Add(pl.Name);
				}
			}
		}

		private void lbPlugins_SelectedIndexChanged(object sender, EventArgs e)
		{
			string name = lbPlugins.SelectedItem as string;

			rtbData.Text = String.Empty;

			if (_pluginsData != null)
			{
				foreach (PxPluginData pl in _pluginsData)
				{
					// Each plugin with the selected name rewrites the text, so if two plugins
					// share a name, the last match is the one shown.
					if (pl.Name == name)
					{
						string data = "Nome : " + pl.Name + "\n";

						data += "Assembly : " + pl.AssemblyName + "\n\n";

						data += "Oggetti : \n";
						foreach (PxPluginObjectData pod in pl.Objects)
						{
							data += "\t" + pod.Class + "\n" + "\t\t" + pod.Description + "\n";
						}

						data += "\nAutore : " + pl.Author + "\n";
						data += "URL : " + pl.Url + "\n";
						data += "Descrizione : " + pl.Description + "\n";

						// The status reads Ok only when an Assembly has been set on the plugin.
						data += "Stato : " + (pl.Assembly != null ? "Ok" : "Error");

						rtbData.Text = data;
					}
				}
			}
		}

		private void rtbData_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Links that the rich text box detects, such as the plugin URL, are opened through the
			// shell.
			Process.Start(e.LinkText);
		}
	}
}
