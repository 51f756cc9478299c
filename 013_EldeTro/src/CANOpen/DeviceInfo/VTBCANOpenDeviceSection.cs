using System;
using System.Collections.Generic;


namespace EldeTro.CANOpen.DeviceInfo
{
  /// <summary>
  /// Represent a generic section of a VTB CANOpen device file (EDS or XDD).
  /// </summary>
  public class VTBCANOpenDeviceSection : Dictionary<string, string>
  {
    /// <summary>
    /// SubSections stays null until a caller assigns a collection.
    /// </summary>
    public VTBCANOpenDeviceSection()
    {
      SubSections = null;
    }

    /// <summary>
    /// Get/Set the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Get/Set sub sections.
    /// </summary>
    public VTBCANOpenDeviceSectionsCollection SubSections { get; set; }

    /// <summary>
    /// Get a string value (an empty string if the key is not in the list)
    /// </summary>
    public string GetStringValue(string name)
    {
      // A missing key gives an empty string instead of an exception.
      if (!ContainsKey(name))
      {
        return string.Empty;
      }
      return this[name];
    }

    /// <summary>
    /// Get a int32 value (int.MinValue if the key is not present in the colleciton)
    /// </summary>
    public int GetInt32Value(string name)
    {
      // int.MinValue marks a missing key, an empty value or text that is not a decimal int32, so
      // callers cannot tell these apart.
      if (!ContainsKey(name))
      {
        return int.MinValue;
      }

      string strValue = this[name];
      if (string.IsNullOrEmpty(strValue))
      {
        return int.MinValue;
      }

      int value = 0;
      try
      {
        value = Convert.ToInt32(strValue);
      }
      catch
      {
        value = int.MinValue;
      }

      return value;

    }

  }
}
