/*
 * Gives the generated message classes helpers that grow a repeated field by one element per call.
 */
using System;
using System.Collections.Generic;
namespace com.obrotro.xml.rt
{
  public class BaseXmlMessage
  {
    /// <summary>
    /// Replaces the caller's reference with a new array one slot longer. For example, null plus x
    /// gives [x], and then adding y gives [x, y]. The old array is left unchanged.
    /// </summary>
    protected static void ExtendArray<T>(ref T[] array, T newValue)
    {
      if (array == null)
      {
        array = new T[1]{ newValue };
      }
      else
      {
        int length = array.Length;
        T[] destinationArray = new T[length + 1];
        Array.Copy((Array) array, 0, (Array) destinationArray, 0, length);
        destinationArray[length] = newValue;
        array = destinationArray;
      }
    }

    /// <summary>
    /// Creates the list on the first append, so a null list is valid input.
    /// </summary>
    protected static void ExtendList<T>(ref List<T> list, T newValue)
    {
      if (list == null)
        list = new List<T>();
      list.Add(newValue);
    }
  }
}
