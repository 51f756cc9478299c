/*
 * Fills a toolbar for graphic editors with four command buttons that start hidden, a separator and
 * a visible object-properties button. The whole bar is enabled only while the object it is updated
 * with is a ValmeTixBaseGraphEditor. Each button carries a GraphicEditorCommands value in Tag and
 * shares the inherited Btn_Click handler. The images come from ValmeTixGraphResources, and the
 * order of Items is the display order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velrazo.Core;
using ValmeTix.Data;
using ValmeTix.Editors;
using ValmeTix.Forms;
using ValmeTix.Forms.Editors.Graphic;
using ValmeTix.Data.Graphic;

namespace ValmeTix.Forms.Editors.Graphic
{
    public class ValmeTixGraphToolbar : ValmeTixBaseToolbar
    {
        public ValmeTixGraphToolbar()
        {
        }

        protected override void Initialize()
        {
            ToolStripButton b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.Block;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi blocco";
            b.Tag = GraphicEditorCommands.cmdAddFunctionBlock;
            b.Click += new EventHandler(Btn_Click);
            // The add-block, return, goto-label and comment buttons are added hidden, so they take
            // no space until something sets Visible.
            b.Visible = false;
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.Return;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi un comando di ritorno";
            b.Tag = GraphicEditorCommands.cmdAddReturn;
            b.Click += new EventHandler(Btn_Click);
            b.Visible = false;
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.Label;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi un salto a una label";
            b.Tag = GraphicEditorCommands.cmdAddGotoLabel;
            b.Click += new EventHandler(Btn_Click);
            b.Visible = false;
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.Comment;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi un commento";
            b.Tag = GraphicEditorCommands.cmdAddComment;
            b.Click += new EventHandler(Btn_Click);
            b.Visible = false;
            Items.Add(b);

            ToolStripSeparator s = new ToolStripSeparator();
            Items.Add(s);
            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.Properties;
            b.Text = "";
            b.ToolTipText = "@_Proprietà dell'oggetto";
            b.Tag = GraphicEditorCommands.cmdProperties;
            // The properties button is the only button left visible, so the separator sits right
            // before it.
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

        }

        protected override void UpdateState(object obj)
        {
            ValmeTixBaseGraphEditor e = obj as ValmeTixBaseGraphEditor;
            // A null object or any other type disables every item at once.
            this.Enabled = e != null;
        }

    }
}
