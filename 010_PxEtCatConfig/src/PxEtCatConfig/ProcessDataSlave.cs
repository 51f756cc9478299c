/*
 * Holds optional send and receive bit ranges; SlaveCs.AddProcessData adds a node only for the ones
 * that are set.
 */
namespace PxEtCatConfig
{
    class ProcessDataSlave
    {
        public Send MySend;
        public Send MyReceive;

        public void AddSend(Send Mys)
        {
            MySend = Mys;
        }

        public void AddReceive(Send Mys)
        {
            MyReceive = Mys;
        }
    }
}
