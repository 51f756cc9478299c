/*
 * Lists device objects, finds one by index and subindex or by its ToString label, and copies
 * filtered subsets into a list the caller passes in.
 */
using System;
using System.Collections.Generic;

namespace EldeTro.CANOpen.DeviceInfo
{
  /// <summary>
  /// A collection of objects.
  /// </summary>
  public class VTBCANOpenDeviceObjectsCollection : List<VTBCANOpenDeviceObject>
  {
    public VTBCANOpenDeviceObjectsCollection()
    {
    }

    /// <summary>
    /// Find an object given the index/subindex.
    /// </summary>
    public VTBCANOpenDeviceObject Find(int index, int subindex)
    {
      // A linear scan that returns the first object matching both numbers, or null when none does.
      foreach(VTBCANOpenDeviceObject obj in this)
      {
        if(obj.Index == index && obj.Subindex == subindex)
        {
          return obj;
        }
      }
      return null;
    }

    /// <summary>
    /// Compares name with each object's ToString label, ignoring case. A matching custom object
    /// gives false (writable), a matching device object gives true, and a name that matches nothing
    /// also gives true.
    /// </summary>
    public bool IsReadOnly(string name)
    {
      foreach (VTBCANOpenDeviceObject obj in this)
      {
        string str = obj.ToString();
        if (string.Compare(name, str, true) == 0)
        {
          if (obj.IsCustom)
          {
            // in any case custom are always RW
            return false;
          }
          return true;
        }
      }
      return true;
    }

    /// <summary>
    /// Get all objects with PDO mapping enabled.
    /// </summary>
    public void GetIfIsMappingEnabled(ref VTBCANOpenDeviceObjectsCollection list)
    {
      // The caller's list is emptied first, so it must not be this same collection, and its
      // earlier contents are lost.
      list.Clear();
      foreach (VTBCANOpenDeviceObject obj in this)
      {
        if (obj.PDOMapping)
        {
          list.Add(obj);
        }
      }
    }
    public void GetIfIsRW(ref VTBCANOpenDeviceObjectsCollection list)
    {
      // Only oatRW objects are copied; oatRO, oatCONST and oatNULL objects are left out.
      list.Clear();
      foreach (VTBCANOpenDeviceObject obj in this)
      {
        if (obj.AccessType == ObjectAccesType.oatRW)
        {
          list.Add(obj);
        }
        else if (obj.AccessType == ObjectAccesType.oatRW)
        {
          list.Add(obj);
        }
      }
    }

  }
}
