/*
 * Holds a CANopen device description as a collection of named sections and a collection of
 * objects, with constant key names for the entries of the FileInfo, DeviceInfo and Comments
 * sections. The properties read single values out of those sections and fall back to an empty
 * string or zero when a section is missing or has another type. SetObjectCANOpenData links this
 * description to a node configuration: it copies the file name into it and appends one
 * unconfigured PDO for each TX and RX PDO the DeviceInfo section counts.
 */
using System.Collections.Generic;
using System.IO;

namespace EldeTro.CANOpen.DeviceInfo
{
    /// <summary>
    /// Key names of entries in the FileInfo section, passed to the section's value getters such as
    /// GetStringValue.
    /// </summary>
    public class VTBCANOpenDeviceFileInfoSection : VTBCANOpenDeviceSection
    {
        public const string FileName        = "FileName";
        public const string FileVersion     = "FileVersion";
        public const string FileRevision    = "FileRevision";
        public const string EDSVersion      = "EDSVersion";
        public const string Description     = "Description";
        public const string CreationTime    = "CreationTime";
        public const string CreationDate    = "CreationDate";
        public const string CreatedBy       = "CreatedBy";
        public const string ModificationTime    = "ModificationTime";
        public const string ModificationDate    = "ModificationDate";
        public const string ModifiedBy       = "ModifiedBy";
    }

    /// <summary>
    /// Key names of DeviceInfo entries; NrOfRXPDO and NrOfTXPDO set how many PDOs
    /// SetObjectCANOpenData creates, and Granularity feeds GranularityValue.
    /// </summary>
    public class VTBCANOpenDeviceDeviceInfoSection : VTBCANOpenDeviceSection
    {
        public const string VendorName                  = "VendorName";
        public const string VendorNumber                = "VendorNumber";
        public const string ProductName                 = "ProductName";
        public const string ProductNumber               = "ProductNumber";
        public const string RevisionNumber              = "RevisionNumber";
        public const string OrderCode                   = "OrderCode";
        
        public const string BaudRate_10                 = "BaudRate_10";
        public const string BaudRate_20                 = "BaudRate_20";
        public const string BaudRate_50                 = "BaudRate_50";
        public const string BaudRate_125                = "BaudRate_125";
        public const string BaudRate_250                = "BaudRate_250";
        public const string BaudRate_500                = "BaudRate_500";
        public const string BaudRate_800                = "BaudRate_800";
        public const string BaudRate_1000               = "BaudRate_1000";
        
        public const string SimpleBootUpMaster          = "SimpleBootUpMaster";
        public const string SimpleBootUpSlave           = "SimpleBootUpSlave";
        public const string Granularity                 = "Granularity";
        public const string DynamicChannelsSupported    = "DynamicChannelsSupported";
        public const string GroupMessaging              = "GroupMessaging";
        public const string NrOfRXPDO                   = "NrOfRXPDO";
        public const string NrOfTXPDO                   = "NrOfTXPDO";
        public const string LSS_Supported               = "LSS_Supported";
  
    }

    /// <summary>
    /// Key name under which the Comments section keeps its line entries.
    /// </summary>
    public class VTBCANOpenDeviceCommentsSection : VTBCANOpenDeviceSection
    {
        public const string Lines = "Lines";
    }

    public class VTBCANOpenDeviceDummyUsageSection : VTBCANOpenDeviceSection
    {
    }

    public class VTBCANOpenDeviceMandatoryObjects : VTBCANOpenDeviceSection
    {
    }


    public class VTBCANOpenDeviceFile 
    {
        /// <summary>
        /// Names under which sections are looked up in Sections; the properties below index with
        /// DEVICEINFO_SECTION and FILEINFO_SECTION.
        /// </summary>
        public const string FILEINFO_SECTION      = "FileInfo";
        public const string DEVICEINFO_SECTION    = "DeviceInfo";
        public const string COMMENTS_SECTION      = "Comments";
        public const string DUMMYUSAGE_SECTION    = "DummyUsage";
        public const string MANDATORYOBJECTS_SECTION  = "MandatoryObjects";
        public const string OPTIONALOBJECTS_SECTION   = "OptionalObjects";


        /// <summary>
        /// Sections keyed by section name; created once and exposed only through a getter, so
        /// callers fill this same instance.
        /// </summary>
        protected VTBCANOpenDeviceSectionsCollection _sections = 
            new VTBCANOpenDeviceSectionsCollection();

        protected VTBCANOpenDeviceObjectsCollection _objects = 
            new VTBCANOpenDeviceObjectsCollection(); 

        #region Properties
        public VTBCANOpenDeviceSectionsCollection Sections
        {
            get { return _sections; }
        }

        public VTBCANOpenDeviceObjectsCollection Objects
        {
            get { return _objects; }
        }



        /// <summary>
        /// Any exception while looking up the section or reading or converting the value yields 0,
        /// so a missing DeviceInfo section and a missing Granularity entry both read as 0.
        /// </summary>
        public int GranularityValue
        {
            get 
            {
                int rv = 0;
                try
                {
                    rv = Sections[DEVICEINFO_SECTION].GetInt32Value(VTBCANOpenDeviceDeviceInfoSection.Granularity);
                }
                catch 
                { 
                    rv = 0; 
                }
                return rv;
            }
        }

        public string FileName
        {
            get
            {
                // Checked first so the indexer is never asked for a missing key; a section stored
                // under this name with another type also gives an empty string through the as-cast
                // below.
                if (!Sections.ContainsKey(FILEINFO_SECTION)) return string.Empty;

                VTBCANOpenDeviceFileInfoSection fi = Sections[FILEINFO_SECTION] as VTBCANOpenDeviceFileInfoSection;
                if (fi == null) return string.Empty;

                return fi.GetStringValue(VTBCANOpenDeviceFileInfoSection.FileName);
            }
        }

        public string Vendor
        {
            get
            {
                if (!Sections.ContainsKey(DEVICEINFO_SECTION)) return string.Empty;

                VTBCANOpenDeviceDeviceInfoSection di = Sections[DEVICEINFO_SECTION] as VTBCANOpenDeviceDeviceInfoSection;
                if (di == null) return string.Empty;

                return di.GetStringValue(VTBCANOpenDeviceDeviceInfoSection.VendorName);
 
            }
        }

        /// <summary>
        /// Returns 0 when DeviceInfo is absent or is not a VTBCANOpenDeviceDeviceInfoSection;
        /// otherwise whatever GetInt32Value gives for NrOfRXPDO.
        /// </summary>
        public int NumberOfRXPDO
        {
            get
            {
                if (!Sections.ContainsKey(DEVICEINFO_SECTION)) return 0;

                VTBCANOpenDeviceDeviceInfoSection di = Sections[DEVICEINFO_SECTION] as VTBCANOpenDeviceDeviceInfoSection;
                if (di == null) return 0;

                return di.GetInt32Value(VTBCANOpenDeviceDeviceInfoSection.NrOfRXPDO);
            }
        }

        public int NumberOfTXPDO
        {
            get
            {
                if (!Sections.ContainsKey(DEVICEINFO_SECTION)) return 0;

                VTBCANOpenDeviceDeviceInfoSection di = Sections[DEVICEINFO_SECTION] as VTBCANOpenDeviceDeviceInfoSection;
                if (di == null) return 0;

                return di.GetInt32Value(VTBCANOpenDeviceDeviceInfoSection.NrOfTXPDO);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Delegates to the object collection's lookup by index and subindex.
        /// </summary>
        public VTBCANOpenDeviceObject FindFromData(int index, int subindex)
        {
            return Objects.Find(index, subindex);
        }

        /// <summary>
        /// Does nothing for null. Existing entries in cd.PDOs are kept, so calling it twice on the
        /// same node adds a second set.
        /// </summary>
        public void SetObjectCANOpenData(VTBObjectCANOpenNodeData cd)
        {
            if (cd == null) return;

            // Crea los PDOs
            cd.EdsFile = FileName;
            if (Sections[DEVICEINFO_SECTION] != null)
            {
                // TX PDOs are numbered 1..n with COB-ID 0x180 + Id: with NrOfTXPDO 2 this adds TX1
                // at 0x181 and TX2 at 0x182. Mode NotConfigured makes VTBObjectCANOpenPDO.ToString
                // emit nothing for them and UpdateCobIds skip them until a mode is set.
                int pn = this.NumberOfTXPDO;

                for (int i = 0; i < pn; i++)
                {
                    VTBObjectCANOpenPDO pdo = new VTBObjectCANOpenPDO();
                    pdo.Id      = i + 1;
                    pdo.Mode    = PDOModality.NotConfigured;
                    pdo.PdoType = PDOType.TX;
                    pdo.CobId   = 0x180 + pdo.Id; 

                    cd.PDOs.Add(pdo);
                }

                // RX PDOs follow the TX ones in the list, numbered from 1 again with COB-ID 0x200
                // + Id, so RX1 gets 0x201.
                pn = this.NumberOfRXPDO;

                for (int i = 0; i < pn; i++)
                {
                     VTBObjectCANOpenPDO pdo = new VTBObjectCANOpenPDO();
                     pdo.Id      = i + 1;
                     pdo.Mode    = PDOModality.NotConfigured;
                     pdo.PdoType = PDOType.RX;
                     pdo.CobId   = 0x200 + pdo.Id; 

                    cd.PDOs.Add(pdo);
                }
            }
        }

        
        #endregion
    }

    /// <summary>
    /// Plain list of device files with no members of its own.
    /// </summary>
    public class VTBCANOpenDeviceFilesCollection : List<VTBCANOpenDeviceFile>
    {
    }
    
}
