/*
 * Text POU whose source type is iecCustom, stored as a POU element with Type and SourceType
 * attributes and Name and Code children. Deserialize reads back only Name and Code, because the
 * factory picks the class from the attributes. Find scans the source line by line for the search
 * text.
 */
using System;
using System.Xml;
using System.Globalization;

namespace ValmeTix.Data.Text.VTB
{
    public class PxVTBPOU : ValmeTix.Data.ValmeTixPOU
    {
        public PxVTBPOU()
            : base()
        {
        }

        protected override void Init() 
        {
            // This runs from the base constructor. Base Init is called first, so this assignment
            // is the final one.
            base.Init();
            _sourceType = ValmeTixPOUSourceType.iecCustom;
        }

        protected override string GetSourceCode()
        {
            return base.GetSourceCode();
        }

        public override string GetCodeToCompile()
        {
            return base.GetCodeToCompile();
        }

        public override bool Serialize(Velrazo.Core.Xml.PxXmlOutput output)
        {
            output.Node("POU")
                .Attribute("Type", _pouType.ToString())
                .Attribute("SourceType", _sourceType.ToString())
                .Within()
                .Node("Name").InnerText(Name)
                .Node("Code").InnerText(SourceCode, true)
                .EndWithin();
            return true;
        }

        public override bool Deserialize(XmlNode node)
        {
            // Children with other names are ignored, and a missing Name or Code leaves the current
            // value.
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "Name")
                {
                    Name = n.InnerText;
                }
                else if (n.Name == "Code")
                {
                    SourceCode = n.InnerText;
                }
            }
            return true;
        }

        public override ValmeTixReferencesCollection Find(string text, bool WholeWord, bool CaseSensitive)
        {
            ValmeTixReferencesCollection coll = new ValmeTixReferencesCollection();

            // Splitting on '\n' alone can leave a trailing '\r', which Trim removes from Text.
            string[] lines = SourceCode.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                string seek = text;
                if (!CaseSensitive)
                {
                    line = line.ToUpper(CultureInfo.InvariantCulture);
                    seek = seek.ToUpper(CultureInfo.InvariantCulture);
                }
                // Only the first match on each line is recorded. Example: seeking "ab" without
                // case in "x AB" gives column 2 and length 2, and the stored Text is then the
                // uppercased line.
                int pos = line.IndexOf(seek);
                if (pos >= 0)
                {
                    ValmeTixReference reference = new ValmeTixReference();
                    reference.Location = new ValmeTixPoint(i, pos);
                    reference.Lenght = text.Length;
                    reference.Text = line.Trim();
                    coll.Add(reference);
                }
            }
            return coll;
        }
    }
}
