/*
 * Builds the ladder-editor tool strip. Initialize adds four contact-insertion buttons, then a
 * separator and a coil button. Each button carries a LadderEditorCommands value in its Tag, and
 * all of them are wired to the same Btn_Click handler. UpdateState enables the whole strip only
 * when it receives a ValmeTixLDEditor.
 */
using System;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    public class ValmeTixLDToolbar : ValmeTixBaseToolbar
    {
        public ValmeTixLDToolbar()
        {
        }

        protected override void UpdateState(object obj)
        {
            // The as-cast yields null for null or any other object type, so a non-ladder document
            // disables every button instead of throwing.
            ValmeTixLDEditor ed = (obj as ValmeTixLDEditor);
            this.Enabled = (ed != null);
        }

        protected override void Initialize()
        {
            // All buttons share one Click handler, so the Tag is what tells them apart; the empty
            // Text leaves only the image and tooltip.
            ToolStripButton btn = new ToolStripButton();
            btn.Image = ValmeTixLDResources.ContactBefore;
            btn.Text = "";
            btn.ToolTipText = "@_Aggiungi contatto prima della selezione";
            btn.Tag = LadderEditorCommands.ldAddContactBefore;
            btn.Click += new System.EventHandler(Btn_Click);
            Items.Add(btn);

            btn = new ToolStripButton();
            btn.Image = ValmeTixLDResources.ContactAfter;
            btn.Text = "";
            btn.ToolTipText = "@_Aggiungi contatto dopo la selezione";
            btn.Tag = LadderEditorCommands.ldAddContactAfter;
            btn.Click += new System.EventHandler(Btn_Click);
            Items.Add(btn);

            btn = new ToolStripButton();
            btn.Image = ValmeTixLDResources.ParallelContactBefore;
            btn.Text = "";
            btn.ToolTipText = "@_Aggiungi contatto in parallelo prima della selezione";
            btn.Tag = LadderEditorCommands.ldAddParallelContactBefore;
            btn.Click += new System.EventHandler(Btn_Click);
            Items.Add(btn);

            btn = new ToolStripButton();
            btn.Image = ValmeTixLDResources.ParallelContactAfter;
            btn.Text = "";
            btn.ToolTipText = "@_Aggiungi contatto in parallelo dopo la selezione";
            btn.Tag = LadderEditorCommands.ldAddParallelContactAfter;
            btn.Click += new System.EventHandler(Btn_Click);
            Items.Add(btn);

            // The separator sets the coil apart from the contact buttons; ldProperties gets no
            // button here.
            ToolStripSeparator sep = new ToolStripSeparator();
            Items.Add(sep);

            btn = new ToolStripButton();
            btn.Image = ValmeTixLDResources.Coil;
            btn.Text = "";
            btn.ToolTipText = "@_Aggiungi Coil";
            btn.Tag = LadderEditorCommands.ldAddCoil;
            btn.Click += new System.EventHandler(Btn_Click);
            Items.Add(btn);
        }
    }
}
