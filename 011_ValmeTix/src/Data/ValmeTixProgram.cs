/*
 * POU whose Init marks it as a program, while its source type keeps its default.
 */
namespace ValmeTix.Data
{
    public class ValmeTixProgram : ValmeTixPOU
    {
        public ValmeTixProgram()
            : base()
        {

        }

        protected override void Init() 
        {
            base.Init();
            _pouType = ValmeTixPOUType.pouProgram;
        }
    }
}
