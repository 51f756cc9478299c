/*
 * Fills a toolbar with seven visible buttons for network commands, in this display order: add,
 * remove, move up, move down, move to top, move to bottom and network properties. Each button
 * takes its image from ValmeTixGraphResources, carries its GraphicEditorCommands value in Tag and
 * shares the inherited Btn_Click handler. UpdateState enables the bar only for a
 * ValmeTixBaseGraphEditor.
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
    public class ValmeTixNetworksToolbar : ValmeTixBaseToolbar
    {
        public ValmeTixNetworksToolbar()
        {
        }

        protected override void Initialize()
        {
            // The buttons show only an image; the empty Text leaves the tooltip as the only label.
            ToolStripButton b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkAdd;
            b.Text = "";
            b.ToolTipText = "@_Aggiungi Network";
            b.Tag = GraphicEditorCommands.cmdAddNewNetwork;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkDel;
            b.Text = "";
            b.ToolTipText = "@_Elimina Network";
            b.Tag = GraphicEditorCommands.cmdRemoveNetwork;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkUp;
            b.Text = "";
            b.ToolTipText = "@_Sposta Network su";
            b.Tag = GraphicEditorCommands.cmdMoveUpNetwork;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkDown;
            b.Text = "";
            b.ToolTipText = "@_Sposta Network giu";
            b.Tag = GraphicEditorCommands.cmdMoveDownNetwork;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

            // The moves to top and to bottom follow the single-step moves in the strip.
            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkToTop;
            b.Text = "";
            b.ToolTipText = "@_Sposta Network inizio";
            b.Tag = GraphicEditorCommands.cmdMoveTopNetwork;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkToBottom;
            b.Text = "";
            b.ToolTipText = "@Sposta Network fine";
            b.Tag = GraphicEditorCommands.cmdMoveBottomNetwork;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

            b = new ToolStripButton();
            b.Image = ValmeTixGraphResources.NetworkProperties;
            b.Text = "";
            b.ToolTipText = "@_Proprietà Network";
            b.Tag = GraphicEditorCommands.cmdNetworkProperties;
            b.Click += new EventHandler(Btn_Click);
            Items.Add(b);

        }

        protected override void UpdateState(object obj)
        {
            ValmeTixBaseGraphEditor e = obj as ValmeTixBaseGraphEditor;
            // Any object that is null or not a graph editor disables the whole bar, including the
            // add-network button.
            this.Enabled = e != null;
        }

    }
}
