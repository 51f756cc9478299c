/*
 * Turns space-separated tokens into a dictionary. A token written as "key:value" is stored under
 * the upper-cased key. A bare token is stored as it stands, with an empty value. A later token
 * with the same key overwrites the earlier one. Parse(string[]) clears the dictionary once and
 * then feeds each string to Parse(string), so entries build up across the whole array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PxEtCatConfig {
    public class Arguments: Dictionary<string, string> {
        public Arguments() { }

        public void Parse( string[] str ) {
            this.Clear();
            foreach(string s in str) {
                this.Parse( s );
            }
        }

        public void Parse( string str ) {
            if(string.IsNullOrEmpty( str ))
                return;
            foreach(string s in str.Split( new char[] { ' ' } )) {
                if(string.IsNullOrEmpty( s ))
                    continue;

                // Despite the variable name, the separator searched for is ':'. An index of 0
                // means the token starts with ':', and such a token is kept whole as a bare key.
                int equalSign = s.IndexOf(':');

                if(equalSign <= 0) {
                    if(!this.ContainsKey( s )) {
                        this.Add( s, "" );
                    }
                    else {
                        this[s] = "";
                    }
                }
                else {
                    // Only keys taken from "key:value" tokens are upper-cased with the invariant
                    // culture. "mode:A" followed by "MODE:b" therefore leaves MODE = "b", while a
                    // bare "mode" stays a separate lower-case key.
                    string key = s.Substring( 0, equalSign ).ToUpper(CultureInfo.InvariantCulture);
                    string value = s.Substring(equalSign + 1);

                    if(!this.ContainsKey( key )) {
                        this.Add( key, value );
                    }
                    else {
                        this[key] = value;
                    }
                }
            }
        }
    }
}
