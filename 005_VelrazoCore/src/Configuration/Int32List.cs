using System;
using System.Collections.Generic;

namespace Velrazo.Core.Configuration
{
    /// <summary>
    /// Listado de enteros que se guarda como texto
    /// </summary>
    public class Int32List : List<int>
    {
        public string ToString(char sep)
        {
            return string.Join(sep.ToString(), this.ConvertAll(v => v.ToString()).ToArray());
        }

        /// <summary>
        /// Sustituye el contenido con los enteros del texto; lanza una excepción si uno no es válido
        /// </summary>
        public void FromString(string text, char sep)
        {
            this.Clear();
            foreach (string s in text.Split(sep))
            {
                this.Add(int.Parse(s.Trim()));
            }
        }
    }
}
