/*
 * Describes the process image as two identical halves, Inputs and Outputs. Each half has a byte
 * size kept as text and a list of variables that is exposed to XmlSerializer only as an array of
 * repeated <Variable> elements.
 */
using Velrazo.Ethercat.Common;

namespace Velrazo.Ethercat.ProcessImage {
    public class PxEthercatProcessImage {
        #region Constructor
        public PxEthercatProcessImage() {
            this.Inputs = new PxEthercatProcessIO();
            this.Outputs = new PxEthercatProcessIO();
        }
        #endregion

        public PxEthercatProcessIO Inputs { get; set; }
        public PxEthercatProcessIO Outputs { get; set; }
    }

    public class PxEthercatProcessIO {
        #region Public Properties
        public string ByteSize { get; set; }
        [System.Xml.Serialization.XmlElement]
        public PxEthercatVariable[] Variable {
            get {
                return _variables.ToArray();
            }

            set {
                _variables.Clear();
                if(value != null)
                    _variables.AddRange(value);
            }
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Derived classes can reach the list directly, without the array copy.
        /// </summary>
        protected PxEthercatVariablesCollection _variables;
        #endregion

        #region Constructor
        public PxEthercatProcessIO() {
            _variables = new PxEthercatVariablesCollection();
        }
        #endregion
    }
}
