/*
 * Drives the ladder editor through a subclass that reaches its protected mouse and debug handlers,
 * with one stub serving as both data provider and debugger. Each test hands a program to the
 * editor through NewEditor. It then checks the program's serialized XML, the selected network, or
 * the debug values written onto the objects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValmeTix;
using ValmeTix.Data;
using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;
using ValmeTix.Editors;
using ValmeTix.Forms.Editors;
using ValmeTix.Forms.Editors.Graphic.LD;
using Velrazo.Core.Xml;
using VTB2.Debugger;
using Xunit;

namespace VTB2.Tests.ValmeTix
{
    public class ValmeTixLDEditorTests
    {
        /// <summary>
        /// Opens the editor's protected mouse and debug entry points.
        /// </summary>
        private class Editor : ValmeTixLDEditor
        {
            /// <summary>
            /// Presses the left button inside a grid cell. The x offset skips the network header,
            /// and the +1 on both axes lands just inside the cell's corner rather than on its
            /// border. For example, row 0, col 20 gives x = NetworkHeaderSize + 20 * cell width +
            /// 1.
            /// </summary>
            public void Click(int row, int col)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, NetworkHeaderSize + col * GridCellSize.Width + 1, row * GridCellSize.Height + 1, 0));
            }

            public void DebugLoop()
            {
                MenageDebugLoop();
            }
        }

        private class Host : IValmeTixDataProvider, IVTBDebugger
        {
            public object SelectVariable() { return null; }
            public string GetVariableName(object obj) { return null; }
            public object GetVariableValue(object obj) { return null; }
            public object CreateObject(int typ)
            {
                // Only the function-block category yields an object, a TON instance named T1; any
                // other category gives null.
                return typ == ValmeTixObjectCatId.FunctionBlock ? new ValmeTixLDFbBlock { Name = "T1", TypeName = "TON", InstanceName = "T1" } : null;
            }
            /// <summary>
            /// Only a variable named On reads as set, so a debug pass shows true for it and false
            /// for any other name.
            /// </summary>
            public bool ReadBit(string name) { return name == "On"; }
        }

        private static string Xml(ValmeTixPOU pou)
        {
            PxXmlOutput output = new PxXmlOutput();
            pou.Serialize(output);
            return output.GetXmlDocument().OuterXml;
        }

        private static Editor NewEditor(ValmeTixLDProgram prog)
        {
            Editor ed = new Editor();
            ed.Provider = new Host();
            ed.SetPOU(prog);
            return ed;
        }

        [Fact]
        public void CommandsEditTheProgramAndUndoRedoRestoreEachState()
        {
            ValmeTixLDProgram prog = new ValmeTixLDProgram();
            Editor ed = NewEditor(prog);
            int[] cmds = { 50, 50, 101, 102, 103, 104, 105, 56, 57, 52, 60, 61, 63, 62, 59 };
            // states[k] is the program after the first k commands, with states[0] the empty
            // program. So states[10] follows the tenth command, 52.
            List<string> states = new List<string> { Xml(prog) };
            foreach (int cmd in cmds)
            {
                Assert.True(ed.MenageCommand(cmd, null));
                states.Add(Xml(prog));
            }
            Assert.Single(prog.Networks);
            Assert.Contains("<FunctionBlock", states[10]);
            Assert.Contains("<Return", states[9]);
            Assert.NotEqual(states[10], states[11]);

            // Undo must restore the state before the command it reverses, walking down to
            // states[0]. The redo loop then climbs back up to states[cmds.Length].
            for (int i = cmds.Length - 1; i >= 0; i--)
            {
                ed.MenageCommand((int)ValmeTixEditorCommands.cmdUndo, null);
                Assert.Equal(states[i], Xml(prog));
            }
            for (int i = 1; i <= cmds.Length; i++)
            {
                ed.MenageCommand((int)ValmeTixEditorCommands.cmdRedo, null);
                Assert.Equal(states[i], Xml(prog));
            }

            // The restored networks still mark the POU modified
            prog.Modified = false;
            ((ValmeTixLDNetwork)prog.Networks[0]).AddCoil();
            Assert.True(prog.Modified);
        }

        [Fact]
        public void ClickOnAnEmptyCellSelectsItsOwnNetwork()
        {
            ValmeTixLDProgram prog = ValmeTixModelTests.BuildProgram();
            Editor ed = NewEditor(prog);
            // Column 20 of row 0 lies past the first network's objects, yet still selects that
            // network. The row equal to the first network's height is the top row of the second
            // network.
            ed.Click(0, 20);
            Assert.Same(prog.Networks[0], ed.SelectedNetwork);
            ed.Click(prog.Networks[0].GetHeight(), 0);
            Assert.Same(prog.Networks[1], ed.SelectedNetwork);
        }

        [Fact]
        public void DebugLoopReadsTheBitsOfVisibleNetworks()
        {
            ValmeTixLDProgram prog = ValmeTixModelTests.BuildProgram();
            ValmeTixLDNetwork net = (ValmeTixLDNetwork)prog.Networks[0];
            net.Objects[0].Name = "On";
            Editor ed = NewEditor(prog);
            // The same stub acts as debugger, so ReadBit sets the values: the first contact,
            // renamed On, reads true and the coil Out1 reads false.
            ed.Debugger = new Host();
            ed.DebugLoop();
            Assert.Equal(true, net.Objects[0].DebugValue);
            Assert.Equal(false, net.OutputsObjects[0].DebugValue);
        }
    }
}
