/*
 * Stores each log message as a Log element under a single Logs root in an XML file. Every Write
 * creates the file if needed, loads the whole document, appends one entry and saves it again, so
 * each call costs more as the file grows. The constructor checks the name and, when append is
 * false, deletes an existing file once.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;

using Velrazo.Core.Xml;

namespace Velrazo.Core.Services.Log
{
    public class PxXmlLogAppender : PxLogAppenderBase
    {
        #region Variables

        private string _filename = string.Empty;

        #endregion

        #region Constructors

        public PxXmlLogAppender(string filename, bool append)
        {
            if (string.IsNullOrEmpty(filename) == true)
            {
                throw new ArgumentNullException("Nome del file di log non valido");
            }

            _filename = filename;

            if ((append == false) && (File.Exists(_filename) == true))
            {
                File.Delete(_filename);
            }
        }

        #endregion

        #region IPxLogAppender Methods

        public override void Write(string type, object message, Exception exception)
        {
            try
            {
                XmlDocument body = new XmlDocument();
                // With XmlResolver null, external DTDs or entities named in the file are not
                // fetched during Load.
                body.XmlResolver = null;
                
                // A missing file is created first, so the Load below always has a document to
                // read.
                if (!File.Exists(_filename))
                {
                    PxXmlOutput output = new PxXmlOutput();
                    output.XmlDeclaration()
                            .Node("Logs");

                    output.GetXmlDocument().Save(_filename);
                }

                body.Load(_filename);

                // GetElementsByTagName searches the whole tree, so exactly one Logs element at any
                // depth is needed.
                XmlNodeList bodyList = body.GetElementsByTagName("Logs");

                if (bodyList.Count != 1)
                {
                    //se il file di log esiste ma non valido esci senza scrivere il messaggio
                    return;
                }

                // Each entry looks like <Log Type="INFO"
                // Date="[…]"><Message>…</Message><Exception>…</Exception></Log>; Message and
                // Exception are always present and stay empty when their value is null.
                XmlNode log = body.CreateElement("Log");

                XmlAttribute attr = body.CreateAttribute("Type");
                attr.Value = type;
                log.Attributes.Append(attr);
                XmlNode val = null;

                if (IsWriteDateEnabled)
                {
                    DateTime now = DateTime.Now;
                    string text = "[" + now.ToShortDateString() + " " + now.ToLongTimeString() + "]";

                    XmlAttribute date = body.CreateAttribute("Date");
                    date.Value = text;
                    log.Attributes.Append(date);
                }

                val = body.CreateElement("Message");                
                if (message != null)
                {
                    val.InnerText = message.ToString();
                }
                log.AppendChild(val);

                val = body.CreateElement("Exception");
                if (exception != null)
                {
                    val.InnerText = exception.ToString();
                }
                log.AppendChild(val);

                // Appending as the last child keeps entries in write order.
                bodyList[0].AppendChild(log);
                body.Save(_filename);
            }
            catch (XmlException)
            {
                // When the file holds unparsable XML, it is replaced by an empty Logs
                // document. Earlier entries and this message are lost.
                PxXmlOutput output = new PxXmlOutput();
                output.XmlDeclaration().Node("Logs");

                output.GetXmlDocument().Save(_filename);
            }
            catch
            {
                // Other failures leave the file untouched; this message is not written.
            }
        }

        #endregion
    }
}
