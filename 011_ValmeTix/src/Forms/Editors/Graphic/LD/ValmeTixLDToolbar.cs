/*
 * Toolbar for the ladder editor. UpdateState enables the whole strip only for a ValmeTixLDEditor.
 * Initialize adds image-only buttons: four contact insertions, a separator, then a coil. Every
 * button uses the Btn_Click handler inherited from the base toolbar and differs only in image,
 * tooltip and the LadderEditorCommands value in its Tag.
 */
using System;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    public class ValmeTixLDToolbar : ValmeTixBaseToolbar
    {
        public ValmeTixLDToolbar()
            : base()
        {
        }

        protected override void UpdateState(object obj)
        {
            // Any other object, or null, gives null here and disables every button.
            ValmeTixLDEditor ed = obj as ValmeTixLDEditor;
            this.Enabled = ed != null;
            return;
        }

        protected override void Initialize()
        {
            // Empty Text leaves only the image visible. Items appear in the order they are added.
            ToolStripButton b = new ToolStripButton();
            b.Image = ValmeTixLDResources.ContactBefore;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi contatto prima della selezione";
            b.Tag = LadderEditorCommands.ldAddContactBefore;
            b.Click += new EventHandler(Btn_Click);
            this.Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixLDResources.ContactAfter;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi contatto dopo la selezione";
            b.Tag = LadderEditorCommands.ldAddContactAfter;
            b.Click += new EventHandler(Btn_Click);
            this.Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixLDResources.ParallelContactBefore;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi contatto in parallelo prima della selezione";
            b.Tag = LadderEditorCommands.ldAddParallelContactBefore;
            b.Click += new EventHandler(Btn_Click);
            this.Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixLDResources.ParallelContactAfter;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi contatto in parallelo dopo la selezione";
            b.Tag = LadderEditorCommands.ldAddParallelContactAfter;
            b.Click += new EventHandler(Btn_Click);
            this.Items.Add(b);

            // Separates the contact buttons from the coil button.
            ToolStripSeparator sep = new ToolStripSeparator();
            this.Items.Add(sep);

            // The variable b is reused, but each new instance is a separate button added to Items.
            b = new ToolStripButton();
            b.Image = ValmeTixLDResources.Coil;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi Coil";
            b.Tag = LadderEditorCommands.ldAddCoil;
            b.Click += new EventHandler(Btn_Click);
            this.Items.Add(b);
        }
    }
}
