/*
 * Keeps a single shared database of CANopen device descriptions parsed from EDS files, grouped by
 * vendor name. The instance is created on the first read of Instance and holds one entry per
 * upper-cased vendor, each with its list of parsed files. LoadDefs rebuilds the whole database
 * from a folder. CreateFromEds reuses a file already in the database when its name matches, and
 * otherwise parses the file and adds it. FindDefinitionsData scans every vendor's files for a name
 * match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using EldeTro.CANOpen.DeviceInfo.EDS;
using EldeTro.CANOpen.DeviceInfo;

namespace EldeTro.CANOpen
{
    /// <summary>
    /// Classe singleton che contiene il database dei dispositivi verificati
    /// //V10
    /// </summary>
    public class VTBCANOpenDevicesDefinitionsManager : Dictionary<String, VTBCANOpenDeviceVendor>
    {
        public const string CANOpenFolder = "CANOpen";
        public const string EDSFolder = "EDS";
        public const string LibFolder = "Lib";

        private static VTBCANOpenDevicesDefinitionsManager _instance;

        public static VTBCANOpenDevicesDefinitionsManager Instance
        {
            get
            {
                // The constructor is private, so this getter is the only way to obtain the
                // database, and every caller shares the same contents.
                if (_instance == null)
                {
                    _instance = new VTBCANOpenDevicesDefinitionsManager();
                }
                return _instance;
            }
        }

        private VTBCANOpenDevicesDefinitionsManager()
        {
        }

        /// <summary>
        /// Set only at the end of a LoadDefs call whose folder exists.
        /// </summary>
        protected string _edsPath = string.Empty;
        public void LoadDefs(String pth)
        {
            // Clear runs before the folder check, so a missing folder leaves the database empty
            // and _edsPath unchanged.
            Clear();
            if (Directory.Exists(pth) == false)
                return;
            CANOpenEdsReader edsr = new CANOpenEdsReader();

            // vendorId stays 0, so every file with an empty vendor goes under the key "VENDOR_0".
            int vendorId = 0;

            foreach (String file in Directory.GetFiles(pth, "*.eds"))
            {
                VTBCANOpenDeviceFile f = edsr.LoadFile(file);
                // Files for which the reader returns null are skipped without an error.
                if (f != null)
                {
                    AddData(f, vendorId);
                }
            }
            _edsPath = pth;
        }

//V1    
        private void AddData(VTBCANOpenDeviceFile f, int vendorId)
        {
            if (f != null)
            {
                // Keys are upper-cased with the invariant culture, so "abc" and "ABC" share one
                // vendor entry.
                string vendor = f.Vendor.ToUpper(CultureInfo.InvariantCulture);
                if (string.IsNullOrEmpty(vendor))
                {
                    // Example: vendorId 0 gives "Vendor_0", which is then upper-cased to
                    // "VENDOR_0".
                    vendor = "Vendor_" + vendorId.ToString();
                    vendor = vendor.ToUpper(CultureInfo.InvariantCulture);
                }
                if (!ContainsKey(vendor))
                {
                    VTBCANOpenDeviceVendor v = new VTBCANOpenDeviceVendor();
                    v.Name = vendor;
                    Add(vendor, v);
                }
                this[vendor].Files.Add(f);
            }
        }
        public VTBCANOpenDeviceFile FindDefinitionsData(String filename)
        {
            foreach (VTBCANOpenDeviceVendor v in this.Values)
            {
                foreach (VTBCANOpenDeviceFile f in v.Files)
                {
                    // The name comparison ignores case, and the first match in the dictionary's
                    // enumeration order is returned.
                    if (string.Compare(f.FileName, filename, true) == 0)
                    {
                        //gia' trovato
                        return f;
                    }
                }
            }
            return null;
        }

        public VTBCANOpenDeviceFile CreateFromEds(string filename)
        {
            VTBCANOpenDeviceFile f = null;
            // The database is searched only for a path that exists; for a missing path the reader
            // is called directly.
            if (File.Exists(filename))
            {
                //se il file esiste, converto dalla cartella specifica
                f = FindDefinitionsData(filename);
            }
            // A file not found is parsed and added under its vendor, so a later
            // FindDefinitionsData with the same name returns this instance.
            if (f == null)
            {
                CANOpenEdsReader edsr = new CANOpenEdsReader();
                int vendorId = 0;
                f = edsr.LoadFile(filename);
                if (f != null)
                {
                    AddData(f, vendorId);
                }
            }
            return f;
        }
    }
}
