/*
 * Base POU holding the POU type, source type, variables and source code, with subclasses setting
 * the two type fields by overriding Init. Reads of SourceCode go through the virtual GetSourceCode
 * while writes set the field directly. GetCodeToCompile defaults to the same text.
 */
namespace ValmeTix.Data
{
    /// <summary>
    /// Programm Organization Unit
    /// </summary>
    public class ValmeTixPOU : ValmeTixObject
    {
        protected ValmeTixPOUType _pouType;
        protected ValmeTixPOUSourceType _sourceType;
        protected ValmeTixValiablesCollections _variables = new ValmeTixValiablesCollections();

        // codice sorgente
        public string _sourceCode = string.Empty;

        public ValmeTixPOU()
            : base()
        {
            // Init is virtual and runs here, before any subclass constructor body, so overrides
            // must not rely on work done in those bodies.
            Init();
        }

        public ValmeTixPOUType POUType
        {
            get { return _pouType; }
        }

        public ValmeTixPOUSourceType SourceType
        {
            get { return _sourceType; }
        }

        public ValmeTixValiablesCollections Variables
        {
            get { return _variables; }
        }

        // copia del sorgente aggiornato
        public string SourceCode
        {
            get { return GetSourceCode(); }
            set { _sourceCode = value; }
        }

        protected virtual void Init()
        {
        }

        public virtual ValmeTixReferencesCollection Find(string text, bool WholeWord, bool CaseSensitive)
        {
            return new ValmeTixReferencesCollection();
        }

        protected virtual string GetSourceCode()
        {
            return _sourceCode;
        }

        public virtual string GetCodeToCompile()
        {
            return GetSourceCode();
        }
    }
}
