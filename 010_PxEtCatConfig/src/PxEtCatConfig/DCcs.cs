/*
 * Holds four string settings (ReferenceClock, CycleTime0, CycleTime1, ShiftTime) with no
 * validation or conversion. SlaveCs.AddDC shows each one as a labeled child node and keeps the
 * object in the DC node's Tag, and UpdateDCNode later rebuilds those labels from it.
 */
namespace PxEtCatConfig
{
    class DCcs
    {
        string m_ReferenceClock;
        string m_CycleTime0;
        string m_CycleTime1;
        string m_ShiftTime;

        public string ReferenceClock
        {
            set { m_ReferenceClock = value; }
            get { return m_ReferenceClock; }
        }

        public string CycleTime0
        {
            set { m_CycleTime0 = value; }
            get { return m_CycleTime0; }
        }

        public string CycleTime1
        {
            set { m_CycleTime1 = value; }
            get { return m_CycleTime1; }
        }

        public string ShiftTime
        {
            set { m_ShiftTime = value; }
            get { return m_ShiftTime; }
        }
    }
}
