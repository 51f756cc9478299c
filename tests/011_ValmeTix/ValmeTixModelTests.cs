/*
 * Builds a two-network ladder program and checks the model under the editor: XML round trips
 * through PxXmlOutput and Deserialize, network moves, the undo/redo store and name search.
 * BuildProgram is shared with the editor tests, which rely on its layout of contacts and outputs
 * in the first network.
 */
using System.Xml;
using ValmeTix;
using ValmeTix.Data;
using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;
using Velrazo.Core.Xml;
using Xunit;

namespace VTB2.Tests.ValmeTix
{
    public class ValmeTixModelTests
    {
        /// <summary>
        /// An LD program of two networks: contacts in series and parallel, a coil, a label to
        /// the second network, a return and a function block with pins.
        /// </summary>
        internal static ValmeTixLDProgram BuildProgram()
        {
            ValmeTixLDProgram prog = (ValmeTixLDProgram)ValmeTixPOUFactory.CreatePOU(ValmeTixPOUType.pouProgram, ValmeTixPOUSourceType.iecLD);
            prog.Name = "Main";
            ValmeTixLDNetwork net = new ValmeTixLDNetwork();
            ValmeTixLDNetwork net2 = new ValmeTixLDNetwork();
            prog.Networks.Add(net);
            prog.Networks.Add(net2);
            net.Label = "Start";
            net.Comment = "first";
            ValmeTixLDContact c1 = net.AddContact(null, false, false);
            c1.Name = "In1";
            net.AddContact(c1, false, true).ContactType = ContactType.Negate;
            net.AddContact(c1, true, false).Name = "In2";
            // The first network's outputs end up as coil Out1, label, return, which the round-trip
            // test reads back at indexes 0, 1 and 2.
            net.AddCoil().Name = "Out1";
            // The label holds a reference to net2 itself; after loading it must point at the
            // loaded second network.
            net.AddLabel().Network = net2;
            net.OutputsObjects.Add(new ValmeTixLDReturn());
            ValmeTixLDFbBlock fb = new ValmeTixLDFbBlock();
            fb.Name = "T1";
            fb.TypeName = "TON";
            fb.InstanceName = "T1";
            fb.Inputs.Add(new ValmeTixBlockPin { Name = "IN" });
            fb.Outputs.Add(new ValmeTixBlockPin { Name = "Q" });
            net2.AddFunctionBlock(fb);
            net2.AddCoil().Name = "Out2";
            return prog;
        }

        internal static string ToXml(ValmeTixPOUCollection pous)
        {
            PxXmlOutput output = new PxXmlOutput();
            pous.Serialize(output);
            return output.GetXmlDocument().OuterXml;
        }

        [Fact]
        public void POUsSaveAndLoadBackUnchanged()
        {
            ValmeTixPOUCollection pous = new ValmeTixPOUCollection();
            pous.Add(BuildProgram());
            string xml = ToXml(pous);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            ValmeTixPOUCollection loaded = new ValmeTixPOUCollection();
            loaded.Deserialize(doc.DocumentElement);

            // Serializing the loaded collection must give the very same string, so any field lost
            // or reordered on load fails here.
            Assert.Equal(xml, ToXml(loaded));
            ValmeTixLDProgram prog = (ValmeTixLDProgram)loaded.Find("Main");
            ValmeTixLDNetwork net = (ValmeTixLDNetwork)prog.Networks[0];
            Assert.IsType<ValmeTixLDReturn>(net.OutputsObjects[2]);
            Assert.Same(prog.Networks[1], ((ValmeTixLDLabel)net.OutputsObjects[1]).Network);
            ValmeTixLDFbBlock fb = (ValmeTixLDFbBlock)((ValmeTixLDNetwork)prog.Networks[1]).Objects[0];
            Assert.Equal("TON", fb.TypeName);
            Assert.Equal("Q", fb.Outputs[0].Name);
            // The 2 x 2 block makes the network two rows high
            Assert.Equal(2, ((ValmeTixLDNetwork)prog.Networks[1]).Height);
        }

        [Theory]
        [InlineData(MoveNetworkFlags.Up, 1, "A,C,B")]
        [InlineData(MoveNetworkFlags.Down, 1, "A,C,B")]
        [InlineData(MoveNetworkFlags.Down, 2, "A,B,C")]
        [InlineData(MoveNetworkFlags.Top, 2, "C,A,B")]
        [InlineData(MoveNetworkFlags.Bottom, 0, "B,C,A")]
        public void MovesNetworks(MoveNetworkFlags how, int idx, string order)
        {
            ValmeTixNetworksCollection nets = new ValmeTixNetworksCollection();
            foreach (string l in new[] { "A", "B", "C" })
                nets.Add(new ValmeTixLDNetwork { Label = l });
            // For Up, the network below idx is picked so that it ends at idx. For example, Up with
            // idx 1 moves C from position 2 to 1, giving A,C,B, while Down on the last network,
            // idx 2, leaves A,B,C unchanged.
            ValmeTixNetwork net = nets[how == MoveNetworkFlags.Up ? idx + 1 : idx];
            switch (how)
            {
                case MoveNetworkFlags.Up: nets.MoveNetworkUp(net); break;
                case MoveNetworkFlags.Down: nets.MoveNetworkDown(net); break;
                case MoveNetworkFlags.Top: nets.MoveNetworkToTop(net); break;
                case MoveNetworkFlags.Bottom: nets.MoveNetworkToBottom(net); break;
            }
            Assert.Equal(order, string.Join(",", System.Linq.Enumerable.Select(nets, n => n.Label)));
            // Ids follow position after the move, so whichever network ends third has Id 2.
            Assert.Equal(2, nets[2].Id);
        }

        [Fact]
        public void UndoAndRedoWalkTheStoredStates()
        {
            ValmeTixLDUndoRedo undo = new ValmeTixLDUndoRedo();
            undo.Initialize();
            ValmeTixNetworksCollection nets = new ValmeTixNetworksCollection();
            // The stored states are the empty collection and then [A]; the current [A,B] is only
            // handed to Undo.
            undo.Store(nets);
            nets.Add(new ValmeTixLDNetwork { Label = "A" });
            undo.Store(nets);
            nets.Add(new ValmeTixLDNetwork { Label = "B" });

            // Undo returns [A], then the empty state, then null when none is left. Redo goes
            // forward to [A] and then [A,B], so the collection passed to the first Undo is kept
            // for redo. Past it Redo returns null, and a further Undo goes back to [A].
            Assert.Equal(1, undo.Undo(nets).Count);
            Assert.Equal(0, undo.Undo(nets).Count);
            Assert.Null(undo.Undo(nets));
            Assert.Equal(1, undo.Redo().Count);
            Assert.Equal("B", undo.Redo()[1].Label);
            Assert.Null(undo.Redo());
            Assert.Equal(1, undo.Undo(nets).Count);
        }

        [Fact]
        public void FindSkipsObjectsWithNoName()
        {
            ValmeTixLDProgram prog = BuildProgram();
            // Lower-case in1 with flags true,false matches In1. With false,true the part In
            // matches In1 and In2, skipping the unnamed negated contact. With true,true in1
            // matches nothing.
            Assert.Single(prog.Find("in1", true, false));
            Assert.Equal(2, prog.Find("In", false, true).Count);
            Assert.Empty(prog.Find("in1", true, true));
        }
    }
}
