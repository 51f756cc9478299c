/*
 * Holds a slave's identifying values as eight unvalidated strings with plain get and set
 * properties. SlaveCs.AddInfoSlave copies them into the labels of a new Slave node and its Info
 * children, and also puts Name in the Slave node's own text, so every value should be set before
 * that call. A null value shows as empty text after its label, because concatenating null adds
 * nothing.
 */
namespace PxEtCatConfig
{
    class InfoSlave
    {
        string m_Name;
        string m_PhysAddr;
        string m_AutoIncAddr;
        string m_Physics;
        string m_VendorId;
        string m_ProductCode;
        string m_RevisionNo;
        string m_SerialNo;

        public string PhysAddr
        {
            set { m_PhysAddr = value; }
            get { return m_PhysAddr; }
        }

        public string AutoIncAddr
        {
            set { m_AutoIncAddr = value; }
            get { return m_AutoIncAddr; }
        }

        public string Physics
        {
            set { m_Physics = value; }
            get { return m_Physics; }
        }

        public string Name
        {
            set { m_Name = value; }
            get { return m_Name; }
        }

        public string VendorId
        {
            set { m_VendorId = value; }
            get { return m_VendorId; }
        }

        public string ProductCode
        {
            set { m_ProductCode = value; }
            get { return m_ProductCode; }
        }

        public string RevisionNo
        {
            set { m_RevisionNo = value; }
            get { return m_RevisionNo; }
        }

        public string SerialNo
        {
            set { m_SerialNo = value; }
            get { return m_SerialNo; }
        }

    }
}
