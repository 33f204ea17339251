/*
 * Holds protocol settings with defaults: default indices are sent, a checksum is mandatory, and
 * both the message timeout and the service description timeout start at 2000.
 */
using TORVIMEX.Core;
using System;

namespace TORVIMEX.Core
{
  public class ProtocolOptions
  {

    private bool sendDefaultIndices = true;
    private int messageTimeout = 2000;
    private int serviceDescriptionMessageTimeout = 2000;
    /// <summary>
    /// Exposed as ChecksumIsMandatory; the field and property names differ, so look for both when
    /// changing it.
    /// </summary>
    private Boolean ChecksumMandatory = true;

    public bool SendDefaultIndices
    {
      get { return sendDefaultIndices; }
      set { sendDefaultIndices = value; }
    }

    public bool ChecksumIsMandatory
    {
      get { return ChecksumMandatory; }
      set { ChecksumMandatory = value; }
    }


    public int MessageTimeout
    {
      get { return messageTimeout; }
      set { messageTimeout = value; }
    }


    public int ServiceDescriptionMessageTimeout
    {
      get { return serviceDescriptionMessageTimeout; }
      set { serviceDescriptionMessageTimeout = value; }
    }


  }
}
