/*
 * Holds an ordered list of StructElement entries; the parameterless constructor starts empty, the
 * other keeps the caller's list as given.
 */
using TORVIMEX.Core;
using System.Collections.Generic;

namespace TORVIMEX.Core
{
  public class Struct
  {
    private List<StructElement> elements;

    public List<StructElement> Elements
    {
      get { return elements; }
    }

    public Struct(List<StructElement> elements)
    {
      this.elements = elements;
    }

    public Struct()
    {
      elements = new List<StructElement>();
    }
  }
}
