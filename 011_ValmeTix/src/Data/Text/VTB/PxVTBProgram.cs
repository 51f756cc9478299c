/*
 * Custom-text POU marked as a program. Init keeps the base's iecCustom source type and adds the
 * program POU type, and serialization is left to the base.
 */
using System.Xml;

namespace ValmeTix.Data.Text.VTB
{
    public class PxVTBProgram : PxVTBPOU
    {
        public PxVTBProgram()
            : base()
        {
        }

        protected override void Init() 
        {
            base.Init();
            _pouType = ValmeTixPOUType.pouProgram;
        }

        public override bool Serialize(Velrazo.Core.Xml.PxXmlOutput output)
        {
            return base.Serialize(output);
        }

        public override bool Deserialize(XmlNode node)
        {
            return base.Deserialize(node);
        }
    }
}
