using System;
using System.Collections.Generic;

namespace Velrazo.Core.Configuration
{
    /// <summary>
    /// Metadatos de un parámetro de configuración
    /// </summary>
    public class ConfigurationData
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string UM { get; set; }
        /// <summary>
        /// Nombre del tipo, como lo lee Type.GetType
        /// </summary>
        public string DataType { get; set; }
    }

    /// <summary>
    /// Metadatos de los parámetros, por nombre
    /// </summary>
    public class ConfigurationDataCollection : Dictionary<string, ConfigurationData>
    {
    }
}
