/*
 * Error record that can't be changed after it is built: the constructor stores a number, message,
 * code text, extra info and line number, and read-only properties return them.
 */
namespace VTBBuilder.VtbCompNet
{
    public class VtbErrors
    {
        private string m_AddInfo;
        private string m_Code;
        private string m_Error;
        private int m_ErrorNumber;
        private int m_Nline;

        /// <summary>
        /// Arguments arrive in a different order from the properties: Err fills Error, Line fills
        /// Nline.
        /// </summary>
        public VtbErrors(int ErrorNumber, string Err, string Code, string AddInfo, int Line)
        {
            m_Error = Err;
            m_Nline = Line;
            m_Code = Code;
            m_AddInfo = AddInfo;
            m_ErrorNumber = ErrorNumber;
        }

        public string AddInfo => m_AddInfo;

        public string Error => m_Error;

        public string Code => m_Code;

        public int Nline => m_Nline;

        public int ErroNumber => m_ErrorNumber;
    }
}
