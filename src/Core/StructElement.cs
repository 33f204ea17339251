/*
 * Describes one member of a Struct: its position, the DataType of its value and its name, all
 * settable after construction.
 */
using TORVIMEX.Core;
using System;

namespace TORVIMEX.Core
{
  public class StructElement
  {
    private int index;
    private DataType dataType;
    private string name;

    public DataType DataType
    {
      get { return dataType; }
      set { dataType = value; }
    }

    public int Index
    {
      get { return index; }
      set { index = value; }
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public StructElement(int index, DataType dataType, string name)
    {
      this.Index = index;
      this.Name = name;
      this.DataType = dataType;
    }
  }
}
