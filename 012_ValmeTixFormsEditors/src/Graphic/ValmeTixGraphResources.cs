/*
 * Gives typed access to bitmaps embedded in this assembly's resources. A lazily created
 * ResourceManager looks each image up by its property name, honouring an optional culture
 * override, and the toolbars read these images for their buttons. Each property casts the
 * looked-up object to Bitmap, so a missing name yields null and a non-bitmap entry throws
 * InvalidCastException.
 */
namespace ValmeTix.Forms.Editors.Graphic {
    /// <summary>
    ///   Classe di risorse con tipo fortemente tipizzato per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un nome di membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ValmeTixGraphResources {
        
        /// <summary>
        /// Created on the first ResourceManager get and reused by every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null unless Culture is set; a null culture makes lookups use the current thread's
        /// CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValmeTixGraphResources() {
        }
        
        /// <summary>
        ///   Restituisce la cache ResourceManager dell'istanza di classe corrente.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The base name must match the embedded resources name in this assembly; otherwise
                // lookups throw MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValmeTix.Forms.Editors.Graphic.ValmeTixGraphResources", typeof(ValmeTixGraphResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte
        ///   le ricerche di risorse eseguite utilizzando la classe di risorse con tipo fortemente tipizzato.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // A new value applies to every property below from the next lookup on, on all threads,
            // since the field is static.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Backs the graph toolbar's add-block button. Like every property here, it calls the
        /// ResourceManager again on each get.
        /// </summary>
        internal static System.Drawing.Bitmap Block {
            get {
                object obj = ResourceManager.GetObject("Block", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BlockProperties {
            get {
                object obj = ResourceManager.GetObject("BlockProperties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Comment, Label and Return back the graph toolbar's comment, goto-label and return
        /// buttons.
        /// </summary>
        internal static System.Drawing.Bitmap Comment {
            get {
                object obj = ResourceManager.GetObject("Comment", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Label {
            get {
                object obj = ResourceManager.GetObject("Label", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The Network images back the networks toolbar's add, delete, up, down, properties,
        /// to-bottom and to-top buttons.
        /// </summary>
        internal static System.Drawing.Bitmap NetworkAdd {
            get {
                object obj = ResourceManager.GetObject("NetworkAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NetworkDel {
            get {
                object obj = ResourceManager.GetObject("NetworkDel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NetworkDown {
            get {
                object obj = ResourceManager.GetObject("NetworkDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NetworkProperties {
            get {
                object obj = ResourceManager.GetObject("NetworkProperties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NetworkToBottom {
            get {
                object obj = ResourceManager.GetObject("NetworkToBottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NetworkToTop {
            get {
                object obj = ResourceManager.GetObject("NetworkToTop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NetworkUp {
            get {
                object obj = ResourceManager.GetObject("NetworkUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Backs the graph toolbar's object-properties button.
        /// </summary>
        internal static System.Drawing.Bitmap Properties {
            get {
                object obj = ResourceManager.GetObject("Properties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Return {
            get {
                object obj = ResourceManager.GetObject("Return", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
