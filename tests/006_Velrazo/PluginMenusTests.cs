/*
 * Checks that the plugin manager reads .addin files from a folder and builds menu items for them.
 * An AddIn may declare a Menu under a named parent item, and its Objects then go under that menu.
 * Objects of an AddIn with no Menu go under the item passed as the plugins item. Each object
 * item's Tag holds its object data.
 */
using System.IO;
using System.Windows.Forms;
using Velrazo.Plugins;
using Xunit;

namespace VTB2.Tests.Velrazo
{
    public class PluginMenusTests
    {
        [Fact]
        public void PluginMenuLandsUnderNamedParentAndPlainOnesUnderItem()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vtb2-addins-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.addin"),
                "<AddIn Name=\"A\"><Runtime><Import Assembly=\"A.dll\"/></Runtime>" +
                "<Menu Id=\"mnuA\" ParentMenuItem=\"mnuTools\" MenuItem=\"Strumento A\"/>" +
                "<Object Id=\"a1\" Class=\"A.Tool\" MenuItem=\"Apri A\"/></AddIn>");
            File.WriteAllText(Path.Combine(dir, "b.addin"),
                "<AddIn Name=\"B\"><Runtime><Import Assembly=\"B.dll\"/></Runtime>" +
                "<Object Id=\"b1\" Class=\"B.Tool\" MenuItem=\"Apri B\"/></AddIn>");
            PxPluginsManager mgr = new PxPluginsManager();
            mgr.Load(dir);
            // The folder is deleted right after Load, so Load must have read every file by then.
            Directory.Delete(dir, true);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem tools = new ToolStripMenuItem("Strumenti") { Name = "mnuTools" };
            ToolStripMenuItem plugins = new ToolStripMenuItem("Plugin") { Name = "mnuPlugins" };
            menu.Items.AddRange(new ToolStripItem[] { new ToolStripMenuItem("File") { Name = "mnuFile" }, tools, plugins });
            object clicked = null;
            mgr.GeneratePluginsMenus(menu, plugins, delegate(object s, System.EventArgs e) { clicked = ((ToolStripItem)s).Tag; });

            // No new top-level items appear, because A's menu is nested under mnuTools.
            Assert.Equal(3, menu.Items.Count);
            ToolStripMenuItem a = (ToolStripMenuItem)tools.DropDownItems["mnuA"];
            Assert.Equal("Strumento A", a.Text);
            Assert.Equal("Apri A", a.DropDownItems[0].Text);
            Assert.Equal("Apri B", plugins.DropDownItems[0].Text);
            // The click handler gets the item as sender and reads the object data from its Tag.
            a.DropDownItems[0].PerformClick();
            Assert.Equal("a1", ((PxPluginObjectData)clicked).Id);
        }
    }
}
