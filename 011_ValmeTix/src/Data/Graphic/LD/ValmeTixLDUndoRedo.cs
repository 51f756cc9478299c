/*
 * Adapts the graphic undo/redo to ladder diagrams: it creates ladder networks and relinks each
 * label among a network's output objects to the network whose id the label stores.
 */
namespace ValmeTix.Data.Graphic.LD
{
    public class ValmeTixLDUndoRedo : ValmeTixGraphicUndoRedo
    {
        public ValmeTixLDUndoRedo()
            : base()
        {
        }

        protected override ValmeTixNetwork CreateNetwork()
        {
            return new ValmeTixLDNetwork();
        }


        protected override void UpdateObjectsLinks(ValmeTixNetworksCollection nets)
        {
            // Recupero tutti gli oggetti nel network
            foreach (ValmeTixLDNetwork network in nets)
                foreach (ValmeTixLDObject loObj in network.OutputsObjects)
                    if (loObj is ValmeTixLDLabel)
                    {
                        ValmeTixLDLabel label = loObj as ValmeTixLDLabel;

                        // A label whose stored id matches no network in the collection keeps its
                        // current Network reference.
                        ValmeTixLDNetwork network1 = nets.FindFromId(label.NetworkId) as ValmeTixLDNetwork;
                        if (network1 != null)
                            label.Network = network1;
                    }
        }
    }
}
