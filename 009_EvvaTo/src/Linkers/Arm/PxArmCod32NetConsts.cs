/*
 * Declares six public string constants, each holding the same text as its own name, for shared use
 * as fixed identifiers.
 */
using System;

namespace EvvaTo.Linkers.Arm
{
    public class PxArmCod32NetConsts
    {
        public const String Modulo = "Modulo";
        public const String Errori = "Errori";
        public const String Codice = "Codice";
        public const String Dati = "Dati";
        public const String Init = "Init";

        public const String Task = "Task";
    }
}
