/*
 * Saves an object to an XML file and reads it back with XmlSerializer. Serialize builds the
 * serializer from the object's runtime type, so a derived object is written with its own members.
 * Deserialize builds it from T. Serialize lets every exception reach the caller.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Velrazo.Core.Serialization
{
    public class PxXmlSerializer<T>
    {
        #region Constructor

        public PxXmlSerializer()
        { 
        }

        #endregion

        #region Functions

        public void Serialize(T obj, string file)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType());

                // StreamWriter creates the file or overwrites an existing one.
                using (TextWriter w = new StreamWriter(file))
                {
                    serializer.Serialize(w, obj);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public T Deserialize(string file)
        {
            XmlSerializer des = new XmlSerializer(typeof(T));
            TextReader r = null;
            object ret = null;
            try
            {
                r = new StreamReader(file);
                ret = des.Deserialize(r);
                r.Close();
            }
            catch (Exception)
            {
                // Any read or parse failure is swallowed; for a reference type T the caller then
                // gets null.
                ret = null;
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }

            return (T)ret;
        }
        #endregion
    }
}
