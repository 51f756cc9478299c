/*
 * Plain data holders filled by LoadCOPFile and read by RiempiDatiCan. Each Snodo owns its PDO list
 * and parameter list, each Spdo owns its list of mapped entries, and Varplc describes one exported
 * process variable. The count fields are stored apart from the lists, and the serialiser loops by
 * the counts.
 */
namespace EldeTro.CANOpen.COP
{
    public class Snodo
    {
        
        /// <summary>
        /// Byte offset of the node's data, set by RiempiDatiCan.
        /// </summary>
        public int ADDNODO;
        
        public short NPDO;
        
        public short NPAR;
        
        public short IDNODO;
        
        public short NPCFG;
        
        public short TOCFG;
        
        public System.Collections.Generic.List<Spdo> Pdo;
        
        public System.Collections.Generic.List<Par> Para;

        public Snodo()
        {
            Pdo = new System.Collections.Generic.List<Spdo>();
            Para = new System.Collections.Generic.List<Par>();
        }
    }

    public class Map
    {
        
        public string nome;
        
        public short IDX;
        
        public short SUB_IDX;
        
        public short LEN;

        public Map()
        {
        }
    }

    public class Par
    {
        
        public short IDX;
        
        public short SUB_IDX;
        
        public short nb;
        
        public int VALO;

        public Par()
        {
        }
    }

    public class Spdo
    {
        
        public string TYPO;
        
        public short INDPDO;
        
        public short COB_ID;
        
        public string MODO;
        
        public short BYTE;
        
        public short PCFG;
        
        public short COMM;
        
        public int INH;
        
        public int EVENT;
        
        /// <summary>
        /// Read from the file, while NMAPPA counts the VCB lines actually read.
        /// </summary>
        public short NMAP;
        
        public short NMAPPA;
        
        public System.Collections.Generic.List<Map> Mappa;

        public Spdo()
        {
            Mappa = new System.Collections.Generic.List<Map>();
        }
    }

    public class Varplc
    {
        
        public string nome;
        
        public string tipo;
        
        public string reg;
        
        public string rsv1;
        
        public string rsv2;
        
        public string rsv3;
        
        public string nodo;
        
        public string blk;

        /// <summary>
        /// Dimensione in byte
        /// </summary>
        public string vtype;
        
        public string shared;
        
        public string nomeexp;
        
        /// <summary>
        /// Node index times 1000 plus PDO index.
        /// </summary>
        public short Pag;

        public Varplc()
        {
        }
    }
}
