/*
 * Parses an INI-style EDS text file into a VTBCANOpenDeviceFile made of named key/value sections
 * plus a flat list of objects. LoadFile reads all lines once. FindSectionsPositions then records
 * the line span of every bracketed header in _sectionPositions, and each Read* method walks only
 * its own span. That table is shared instance state, so FindSectionsPositions must run before any
 * Read* call, and each LoadFile on the same reader replaces it. Headers with the fixed names
 * become dictionaries, and every other header is read as an object whose index and subindex come
 * from the header text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;


namespace EldeTro.CANOpen.DeviceInfo.EDS
{
  /// <summary>
  /// The range of lines of a section.
  /// </summary>
  public class LineRange
  {
    /// <summary>
    /// Start is the header line itself and End is the last line before the next header, both
    /// inclusive, so readers of a span must skip the '[' line.
    /// </summary>
    public LineRange()
    {
    }

    /// <summary>
    /// Get/Set the starting index (0 based).
    /// </summary>
    public int Start { get; set; }
    /// <summary>
    /// Get/Set the ending index (0 based).
    /// </summary>
    public int End { get; set; }
  }

  /// <summary>
  /// EDS reader.
  /// </summary>
  public class CANOpenEdsReader
  {
    /// <summary>
    /// The positions of the section in the EDS file.
    /// </summary>
    protected Dictionary<string, LineRange> _sectionPositions = new Dictionary<string, LineRange>();
    /// <summary>
    /// load the file.
    /// </summary>
    /// <returns>Null if the file is not valid</returns>
    public VTBCANOpenDeviceFile LoadFile(string filename)
    {

      // The result is filled in as each section is read; on any exception it is discarded and null
      // is returned instead.
      VTBCANOpenDeviceFile edsFile = new VTBCANOpenDeviceFile();
      try
      {

        // The whole file is read at once; a missing or unreadable file throws here and ends in the
        // catch below, giving null.
        string[] lines = File.ReadAllLines(filename);

        // find positions
        FindSectionsPositions(lines);

        // FileInfo is required: without that header the whole load returns null.
        VTBCANOpenDeviceFileInfoSection fileInfo = ReadFileInfoSection(lines);
        if (fileInfo == null)
        {
          return null;
        }
        // Each reader sets a fixed Name, so this check only keeps the same key from being added
        // twice.
        if (!edsFile.Sections.ContainsKey(fileInfo.Name))
        {
          edsFile.Sections.Add(fileInfo.Name, fileInfo);
        }

        // DeviceInfo is required in the same way as FileInfo.
        VTBCANOpenDeviceDeviceInfoSection deviceInfo = ReadDeviceInfoSection(lines);
        if (deviceInfo == null)
        {
          return null;
        }
        if (!edsFile.Sections.ContainsKey(deviceInfo.Name))
        {
          edsFile.Sections.Add(deviceInfo.Name, deviceInfo);
        }

        // objects
        VTBCANOpenDeviceObjectsCollection objects = ReadObjectsSection(lines);
        // ReadObjectsSection always puts its custom placeholder first, so a successful load adds
        // at least one object.
        edsFile.Objects.AddRange(objects);

        // Comments, DummyUsage and MandatoryObjects are optional; a null result from their readers
        // simply leaves that section out.
        VTBCANOpenDeviceCommentsSection comments = ReadCommentsSection(lines);
        if (comments != null)
        {
          if (!edsFile.Sections.ContainsKey(comments.Name))
          {
            edsFile.Sections.Add(comments.Name, comments);
          }
        }

        VTBCANOpenDeviceDummyUsageSection dummyUsage = ReadDummyUsageSection(lines);
        if (dummyUsage != null)
        {
          if (!edsFile.Sections.ContainsKey(dummyUsage.Name))
          {
            edsFile.Sections.Add(dummyUsage.Name, dummyUsage);
          }
        }

        VTBCANOpenDeviceMandatoryObjects mandatory = ReadMandatoryObjectsSection(lines);
        if (mandatory != null)
        {
          if (!edsFile.Sections.ContainsKey(mandatory.Name))
          {
            edsFile.Sections.Add(mandatory.Name, mandatory);
          }
        }
      }
      catch (Exception)
      {
        edsFile = null;
      }
      return edsFile;
    }

    /// <summary>
    /// Find the first and last line of a section.
    /// </summary>
    protected void FindSectionsPositions(string[] lines)
    {
      // Clearing first keeps spans from an earlier LoadFile call out of the new table.
      _sectionPositions.Clear();
      if (lines == null)
      {
        return;
      }
      if (lines.Length == 0)
      {
        return;
      }

      int i = 0;
      LineRange range = null;
      string sectionName = "";
      // Read lines until found a section
      for (i = 0; i < lines.Length; i++)
      {
        string str = lines[i];
        if (!string.IsNullOrEmpty(str))
        {
          // Only a '[' in the very first column starts a section; the line is not trimmed, so an
          // indented header is read as an ordinary line of the previous section.
          if (str[0] == '[')
          {
            // new section
            sectionName = str.Replace("[", "");
            // All brackets are removed, so '[1018sub2]' becomes '1018sub2'; any text after ']',
            // such as trailing spaces, stays part of the name.
            sectionName = sectionName.Replace("]", "");

            // Close previous one
            if (range != null)
            {
              // The previous section ends on the line just before this header, so its trailing
              // blank and comment lines belong to it.
              range.End = i - 1;
            }

            // New section...
            range = new LineRange();
            range.Start = i;
            // A repeated header keeps only the span of its first occurrence: the new range is
            // still created and closed but never stored, so the lines of the later block are not
            // read.
            if (!_sectionPositions.ContainsKey(sectionName))
            {
              _sectionPositions.Add(sectionName, range);
            }
            else
            {
              sectionName = "";
            }
          }
        }
      } // for

      // The last one
      if (range != null)
      {
        // After the loop i equals lines.Length, so the last section runs to the final line of the
        // file.
        range.End = i - 1;
      }
    }

    /// <summary>
    /// Read all the objects.
    /// </summary>
    protected VTBCANOpenDeviceObjectsCollection ReadObjectsSection(string[] lines)
    {
      VTBCANOpenDeviceObjectsCollection objects = new VTBCANOpenDeviceObjectsCollection();

      // Every result begins with the custom placeholder at index 0, subindex 0, ahead of the
      // objects found in the file.
      VTBCANOpenDeviceObject obj = VTBCANOpenDeviceObject.CreateDefault(true);
      objects.Add(obj);

      foreach (string sectionName in _sectionPositions.Keys)
      {
        // Any header outside the fixed list counts as an object, including names that are not hex;
        // those are dropped below when the index fails to parse.
        if (IsObjectSection(sectionName))
        {
          string str1 = "";
          string str2 = "";
          // key = index string
          string key = sectionName.ToUpper(CultureInfo.InvariantCulture);
          // Example: header '1018sub2' upper-cases to '1018SUB2' and 'SUB' is found at 4, so str1
          // is '1018' and str2 is '2'. GetValue reads both as hex, giving index 4120 and subindex
          // 2. Without 'SUB', str2 stays empty and the subindex defaults to 0.
          int iSub = key.IndexOf("SUB");
          if (iSub < 0)
          {
            str1 = key;
          }
          else
          {
            str1 = key.Substring(0, iSub);
            str2 = key.Substring(iSub + 3);
          }

          int index = GetValue(str1, -1, true);
          int subIndex = GetValue(str2, 0, true);

          // An index of -1 means the index text did not parse, so the whole section is skipped.
          if (index >= 0)
          {
            // new obj
            obj = new VTBCANOpenDeviceObject();
            obj.Index = index;
            obj.Subindex = subIndex;

            LineRange range = _sectionPositions[sectionName];
            for (int i = range.Start; i <= range.End; i++)
            {
              // Entry names are matched case-insensitively. Only ParameterName, AccessType,
              // ObjectType, DataType and PDOMapping change the object; any other entry leaves it
              // as it is.
              string line = lines[i].Trim();
              if (!string.IsNullOrEmpty(line))
              {
                if ((line[0] != ';') && (line[0] != '['))
                {
                  string[] items = line.Split('=');
                  // A line with no '=' still splits into one item and is read with an empty value.
                  if (items.Length >= 1)
                  {
                    // obtain entry and value
                    string entry = items[0].Trim();
                    string value = "";
                    if (items.Length > 1 && !string.IsNullOrEmpty(items[1]))
                    {
                      // The value is trimmed, so spaces around it are dropped.
                      value = items[1].Trim();
                    }

                    // update obj fields
                    if (string.Compare(entry, VTBCANOpenDeviceObject.ParameterNameDef, true) == 0)
                    {
                      obj.ParameterName = value;
                    }
                    else
                    {
                      if (string.Compare(entry, VTBCANOpenDeviceObject.AccessTypeDef, true) == 0)
                      {
                        // Lower-casing makes 'RO' and 'ro' equal; text outside the listed cases,
                        // including an empty value, gives oatNULL.
                        value = value.ToLower(CultureInfo.InvariantCulture);
                        switch (value)
                        {
                          case "rw":
                            obj.AccessType = ObjectAccesType.oatRW;
                            break;
                          case "ro":
                            obj.AccessType = ObjectAccesType.oatRO;
                            break;
                          case "wo":
                            obj.AccessType = ObjectAccesType.oatRW;
                            break;
                          case "const":
                            obj.AccessType = ObjectAccesType.oatCONST;
                            break;
                          default:
                            obj.AccessType = ObjectAccesType.oatNULL;
                            break;
                        }
                      }
                      else
                      {
                        if (string.Compare(entry, VTBCANOpenDeviceObject.ObjectTypeDef, true) == 0)
                        {
                          // enum
                          int ivalue = GetValue(value, 4, true);
                          // Enum.GetName returns null for a number with no matching member, so
                          // Enum.Parse throws and the catch stores otNULL.
                          string strEnum = Enum.GetName(typeof(ObjectType), ivalue);
                          try
                          {
                            ObjectType objType = (ObjectType)Enum.Parse(typeof(ObjectType), strEnum);
                            obj.ObjectType = objType;
                          }
                          catch
                          {
                            obj.ObjectType = ObjectType.otNULL;
                          }
                        }
                        else
                        {
                          if (string.Compare(entry, VTBCANOpenDeviceObject.DataTypeDef, true) == 0)
                          {
                            // DataType takes the same path: a hex number with fallback 4, and
                            // odtNULL for a number that no ObjectDataType member has.
                            int ivalue = GetValue(value, 4, true);
                            string strEnum = Enum.GetName(typeof(ObjectDataType), ivalue);
                            try
                            {
                              ObjectDataType objType = (ObjectDataType)Enum.Parse(typeof(ObjectDataType), strEnum);
                              obj.DataType = objType;
                            }
                            catch
                            {
                              obj.DataType = ObjectDataType.odtNULL;
                            }
                          }
                          else
                          {
                            if (string.Compare(entry, VTBCANOpenDeviceObject.PDOMappingDef, true) == 0)
                            {
                              // Only the exact text '0' disables mapping; '1', an empty value or
                              // any other text enables it.
                              obj.PDOMapping = value == "0" ? false : true;
                            }
                          }
                        }
                      }
                    }
                  } // items
                } // ';'
              } // line empty
            } // line loop
            // Each object section adds exactly one object. Subindex sections become separate
            // entries in the flat list, not SubObjects of their parent.
            objects.Add(obj);
          } // index < 0
        } // is object section
      }
      return objects;
    }


    /// <summary>
    /// Copies each key/value line of the FileInfo span into a dictionary section. It returns null
    /// when there are no lines or no FileInfo header, and the header lookup is case-sensitive.
    /// </summary>
    protected VTBCANOpenDeviceFileInfoSection ReadFileInfoSection(string[] lines)
    {
      if (lines == null)
      {
        return null;
      }
      if (lines.Length == 0)
      {
        return null;
      }
      if (!_sectionPositions.ContainsKey("FileInfo"))
      {
        return null;
      }

      LineRange range = _sectionPositions["FileInfo"];
      VTBCANOpenDeviceFileInfoSection section = new VTBCANOpenDeviceFileInfoSection();
      section.Name = "FileInfo";
      for (int i = range.Start; i <= range.End; i++)
      {
        string str = lines[i];
        str = str.Trim();
        if (!string.IsNullOrEmpty(str) && str[0] != '[' && str[0] != ';')
        {
          string[] tmp = str.Split(new char[] { '=' });
          if (tmp.Length != 0)
          {
            string key = tmp[0].Trim();
            string val = "";
            // A line without '=' is stored with an empty value.
            if (tmp.Length > 1)
            {
              val = tmp[1].Trim();
            }
            // A repeated key keeps the value of its last occurrence.
            if (!section.ContainsKey(key))
            {
              section.Add(key, val);
            }
            else
            {
              section[key] = val;
            }
          }// tmp size
        } // is value
      } // for line
      return section;
    }

    /// <summary>
    /// Parses the DeviceInfo span in the same way as ReadFileInfoSection; LoadFile treats a null
    /// result here as an invalid file.
    /// </summary>
    protected VTBCANOpenDeviceDeviceInfoSection ReadDeviceInfoSection(string[] lines)
    {
      if (lines == null)
      {
        return null;
      }
      if (lines.Length == 0)
      {
        return null;
      }
      if (!_sectionPositions.ContainsKey("DeviceInfo"))
      {
        return null;
      }

      LineRange range = _sectionPositions["DeviceInfo"];
      VTBCANOpenDeviceDeviceInfoSection section = new VTBCANOpenDeviceDeviceInfoSection();
      section.Name = "DeviceInfo";
      for (int i = range.Start; i <= range.End; i++)
      {
        string str = lines[i];
        str = str.Trim();
        if (!string.IsNullOrEmpty(str) && str[0] != '[' && str[0] != ';')
        {
          string[] tmp = str.Split(new char[] { '=' });
          if (tmp.Length != 0)
          {
            string key = tmp[0].Trim();
            string val = "";
            if (tmp.Length > 1)
            {
              val = tmp[1].Trim();
            }
            if (!section.ContainsKey(key))
            {
              section.Add(key, val);
            }
            else
            {
              section[key] = val;
            }
          }// tmp size
        } // is value
      } // for line
      return section;
    }

    /// <summary>
    /// Same key/value parsing over the Comments span; null only means that the optional section is
    /// absent.
    /// </summary>
    protected VTBCANOpenDeviceCommentsSection ReadCommentsSection(string[] lines)
    {
      if (lines == null)
      {
        return null;
      }
      if (lines.Length == 0)
      {
        return null;
      }
      if (!_sectionPositions.ContainsKey("Comments"))
      {
        return null;
      }

      LineRange range = _sectionPositions["Comments"];
      VTBCANOpenDeviceCommentsSection section = new VTBCANOpenDeviceCommentsSection();
      section.Name = "Comments";
      for (int i = range.Start; i <= range.End; i++)
      {
        string str = lines[i];
        str = str.Trim();
        if (!string.IsNullOrEmpty(str) && str[0] != '[' && str[0] != ';')
        {
          string[] tmp = str.Split(new char[] { '=' });
          if (tmp.Length != 0)
          {
            string key = tmp[0].Trim();
            string val = "";
            if (tmp.Length > 1)
            {
              val = tmp[1].Trim();
            }
            if (!section.ContainsKey(key))
            {
              section.Add(key, val);
            }
            else
            {
              section[key] = val;
            }
          }// tmp size
        } // is value
      } // for line
      return section;
    }

    /// <summary>
    /// Same key/value parsing over the DummyUsage span; an absent section gives null.
    /// </summary>
    protected VTBCANOpenDeviceDummyUsageSection ReadDummyUsageSection(string[] lines)
    {
      if (lines == null)
      {
        return null;
      }
      if (lines.Length == 0)
      {
        return null;
      }
      if (!_sectionPositions.ContainsKey("DummyUsage"))
      {
        return null;
      }

      LineRange range = _sectionPositions["DummyUsage"];
      VTBCANOpenDeviceDummyUsageSection section = new VTBCANOpenDeviceDummyUsageSection();
      section.Name = "DummyUsage";
      for (int i = range.Start; i <= range.End; i++)
      {
        string str = lines[i];
        str = str.Trim();
        if (!string.IsNullOrEmpty(str) && str[0] != '[' && str[0] != ';')
        {
          string[] tmp = str.Split(new char[] { '=' });
          if (tmp.Length != 0)
          {
            string key = tmp[0].Trim();
            string val = "";
            if (tmp.Length > 1)
            {
              val = tmp[1].Trim();
            }
            if (!section.ContainsKey(key))
            {
              section.Add(key, val);
            }
            else
            {
              section[key] = val;
            }
          }// tmp size
        } // is value
      } // for line
      return section;
    }

    /// <summary>
    /// Same key/value parsing over the MandatoryObjects span. IsObjectSection also excludes
    /// OptionalObjects, which LoadFile does not read, so that section appears nowhere in the
    /// result.
    /// </summary>
    protected VTBCANOpenDeviceMandatoryObjects ReadMandatoryObjectsSection(string[] lines)
    {
      if (lines == null)
      {
        return null;
      }
      if (lines.Length == 0)
      {
        return null;
      }
      if (!_sectionPositions.ContainsKey("MandatoryObjects"))
      {
        return null;
      }

      LineRange range = _sectionPositions["MandatoryObjects"];
      VTBCANOpenDeviceMandatoryObjects section = new VTBCANOpenDeviceMandatoryObjects();
      section.Name = "MandatoryObjects";
      for (int i = range.Start; i <= range.End; i++)
      {
        string str = lines[i];
        str = str.Trim();
        if (!string.IsNullOrEmpty(str) && str[0] != '[' && str[0] != ';')
        {
          string[] tmp = str.Split(new char[] { '=' });
          if (tmp.Length != 0)
          {
            string key = tmp[0].Trim();
            string val = "";
            if (tmp.Length > 1)
            {
              val = tmp[1].Trim();
            }
            if (!section.ContainsKey(key))
            {
              section.Add(key, val);
            }
            else
            {
              section[key] = val;
            }
          }// tmp size
        } // is value
      } // for line

      return section;
    }

    /// <summary>
    /// Is this section an object section (not one of the known sections) ?
    /// </summary>
    protected bool IsObjectSection(string name)
    {
      // Names are compared case-insensitively here, unlike the exact lookups in the section
      // readers, so a '[fileinfo]' header is neither an object nor found as FileInfo.
      if (string.Compare(name, "Comments", true) == 0)
      {
        return false;
      }
      if (string.Compare(name, "DeviceInfo", true) == 0)
      {
        return false;
      }
      if (string.Compare(name, "DummyUsage", true) == 0)
      {
        return false;
      }
      if (string.Compare(name, "FileInfo", true) == 0)
      {
        return false;
      }
      if (string.Compare(name, "MandatoryObjects", true) == 0)
      {
        return false;
      }
      if (string.Compare(name, "OptionalObjects", true) == 0)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Simple converter (int32)
    /// </summary>
    public static int GetValue(string str, int defValue, bool hex)
    {
      // Returns defValue for null or empty text, and through the catches for unparsable text or
      // too many digits.
      int val = defValue;
      if (string.IsNullOrEmpty(str))
      {
        return val;
      }
      int baseVal = 10;
      if (hex)
      {
        baseVal = 16;
      }

      // contains valid 0x0000
      if (str.IndexOfAny(new char[] { 'x', 'X' }) < 0)
      {
        try
        {
          val = Convert.ToInt32(str, baseVal);
        }
        catch
        {
          val = defValue;
        }
      }
      else
      {
        try
        {
          // Base 16 takes up to eight digits as a two's-complement value, so '0xFFFFFFFF' comes
          // back as -1 rather than as the default.
          val = Convert.ToInt32(str, 16);
        }
        catch
        {
          val = defValue;
        }
      }

      return val;
    }
  }

}
