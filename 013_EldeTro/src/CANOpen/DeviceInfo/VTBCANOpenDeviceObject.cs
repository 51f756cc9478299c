/*
 * Holds one object entry: its index and subindex, name, access, object and data types, limits,
 * default value and PDO flag. It also holds the entry-name constants that the EDS reader matches
 * against file lines. CreateDefault builds the custom placeholder that the reader puts first in
 * every object list, and ToString gives the label that IsReadOnly in the collection compares names
 * with.
 */
using System;
using EldeTro.Utils;


namespace EldeTro.CANOpen.DeviceInfo
{
  /// <summary>
  /// An object of a VTB CANOpen device (from the EDS file).
  /// </summary>
  public class VTBCANOpenDeviceObject
  {

    /// <summary>
    /// A new object starts as a non-custom entry with oatNULL access and an empty SubObjects
    /// collection; the other members keep their type defaults until they are set.
    /// </summary>
    public VTBCANOpenDeviceObject()
    {
      IsCustom = false;
      AccessType = ObjectAccesType.oatNULL;
      SubObjects = new VTBCANOpenDeviceObjectsCollection();
    }
    /// <summary>
    /// Create a default object.
    /// </summary>
    public static VTBCANOpenDeviceObject CreateDefault(bool isCustom)
    {
      // The placeholder is index 0, subindex 0, read/write, PDO-mappable, odtLONG with default
      // value '0'. isCustom decides whether IsReadOnly treats it as writable.
      VTBCANOpenDeviceObject obj = new VTBCANOpenDeviceObject();
      obj.IsCustom = isCustom;
      obj.Index = 0;
      obj.Subindex = 0;
      obj.ParameterName = "Custom";
      obj.PDOMapping = true;
      obj.AccessType = ObjectAccesType.oatRW;
      obj.DataType = ObjectDataType.odtLONG;
      obj.DefaultValue = "0";
      obj.ObjectType = ObjectType.otVAR;

      return obj;
    }

    /// <summary>
    /// Is this a custom object or part of the device OD ?
    /// </summary>
    public bool IsCustom { get; set; }
    public int Index { get; set; }
    public int Subindex { get; set; }
    public string ParameterName { get; set; }
    public VTBCANOpenDeviceObjectsCollection SubObjects { get; set; }
    public ObjectType ObjectType { get; set; }
    public ObjectDataType DataType { get; set; }
    public ObjectAccesType AccessType { get; set; }
    public string LowLimit { get; set; }
    public string HighLimit { get; set; }
    public string DefaultValue { get; set; }
    public bool PDOMapping { get; set; }

    public const string SubNumberDef = "SubNumber";
    public const string ParameterNameDef = "ParameterName";
    public const string ObjectTypeDef = "ObjectType";
    public const string DataTypeDef = "DataType";
    public const string LowLimitDef = "LowLimit";
    public const string HighLimitDef = "HighLimit";
    public const string AccessTypeDef = "AccessType";
    public const string DefaultValueDef = "DefaultValue";
    public const string PDOMappingDef = "PDOMapping";
    public const string ObjFlagsDef = "ObjFlags";

    /// <summary>
    /// Return the number of bytes of the data type.
    /// </summary>
    public int ByteDimension
    {
      get
      {
        // Types not listed here, including odtNULL, count as 4 bytes, the same as the long types.
        switch(DataType)
        {
          case ObjectDataType.odtCHAR: return 1;
          case ObjectDataType.odtUCHAR: return 1;
          case ObjectDataType.odtINT: return 2;
          case ObjectDataType.odtUINT: return 2;
          case ObjectDataType.odtLONG: return 4;
          case ObjectDataType.odtULONG: return 4;
          default: return 4;
        }        
      }
    }

    /// <summary>
    /// Retrieve the string representation.
    /// </summary>
    public override string ToString()
    {
      string str = "[" + VTBCANOpenDataConverter.DataToString(Index);
      // Only a negative subindex drops the '.subindex' part of the label.
      if (Subindex >= 0)
      {
        str = str + "." + VTBCANOpenDataConverter.DataToString(Subindex);
      }
      str = str + "] - " + ParameterName;

      return str;
    }

  }
}
