/*
 * Holds string constants named Codice, Dati, Errori, Init, Modulo and Task, each equal to its own
 * name.
 */
namespace VTBBuilder.PxCode32Net
{
    public class NorvaVan32NetConsts
    {
        public const string Codice = "Codice";
        public const string Dati = "Dati";
        public const string Errori = "Errori";
        public const string Init = "Init";
        public const string Modulo = "Modulo";
        public const string Task = "Task";
    }
}
