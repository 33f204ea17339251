/*
 * Parses the indented 'index:comment=value' text of a device into a read-only DeviceDescription
 * with its list of services. MakeDescription walks the lines in a fixed order. Top-level indexes 0
 * to 4 and 6 are required; 5 and 7 to 11 are optional but must keep their order; index 12 opens a
 * list of services written one level deeper. Each line is checked first by level and index, and by
 * its comment name only when one is given. Any failure leaves as a TORVIMEXException with a
 * DescriptionParsingError code.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
  public class DeviceDescription : Description
  {
    /// <summary>
    /// Services in the order they appear in the text. The list is empty, not null, when the text
    /// has no service list.
    /// </summary>
    private List<Service> MyServiceList;
    private string MyDeviceType;
    private string MyUDN;
    private string MyEPC;
    private string MyDeviceIndex;
    private string MyManufacturer;
    private string MyManufacturerUniformResourceLocator;
    private string MyModelName;
    private string MyModelNumber;
    private string MyModelDescription;
    private string MyFriendlyName;
    private string MyModelUniformResourceLocator;
    private string MySerialNumber;
    /// <summary>
    /// Holds the parsed text, minus any leading line break that MakeDescription strips.
    /// </summary>
    public string OriginalMessage;

    public List<Service> ServiceList
    {
      get { return this.MyServiceList; }
    }

    public string DeviceType
    {
      get { return this.MyDeviceType; }
    }

    public string DeviceIndex
    {
      get { return this.MyDeviceIndex; }
    }

    public string FriendlyName
    {
      get { return this.MyFriendlyName; }
    }

    public string Manufacturer
    {
      get { return this.MyManufacturer; }
    }

    public string ManufacturerURL
    {
      get { return this.MyManufacturerUniformResourceLocator; }
    }

    public string ModelName
    {
      get { return this.MyModelName; }
    }

    public string ModelNumber
    {
      get { return this.MyModelNumber; }
    }

    public string ModelDescription
    {
      get { return this.MyModelDescription; }
    }

    public string EPC
    {
      get { return this.MyEPC; }
    }

    public string ModelURL
    {
      get { return this.MyModelUniformResourceLocator; }
    }

    public string SerialNumber
    {
      get { return this.MySerialNumber; }
    }

    public string UDN
    {
      get { return this.MyUDN; }
    }

    /// <summary>
    /// Casts the result of MakeDescription, which builds a DeviceDescription or throws.
    /// </summary>
    public static DeviceDescription FromString(string description)
    {
      return ((DeviceDescription)MakeDescription(description));
    }
    
    /// <summary>
    /// Private, so instances come only from parsing. Fields absent from the text keep the parser's
    /// defaults: empty strings, or null for the two URLs.
    /// </summary>
    private DeviceDescription(string deviceindex, string deviceType, string udn, string friendlyname, string manufacturer, string manufacturerURL, string modelName, string modelURL, string modelNumber, string modelDescription, string serialNumber, string epc, List<Service> services, string originalMessage)
    {
      this.OriginalMessage = originalMessage;
      this.MyDeviceType = deviceType;
      this.MyUDN = udn;
      this.MyFriendlyName = friendlyname;
      this.MyManufacturerUniformResourceLocator = manufacturerURL;
      this.MyManufacturer = manufacturer;
      this.MyModelName = modelName;
      this.MyModelUniformResourceLocator = modelURL;
      this.MyModelNumber = modelNumber;
      this.MyModelDescription = modelDescription;
      this.MySerialNumber = serialNumber;
      this.MyEPC = epc;
      this.MyServiceList = services;
      this.MyDeviceIndex = deviceindex;
    }

    internal static Description MakeDescription(string message)
    {
      try
      {
        // A single leading CRLF is dropped so that the first ReadLine yields the index-0 line
        // rather than an empty one.
        if (message.StartsWith("\r\n"))
        {
          message = message.Substring(2);
        }
        StringReader description = new StringReader(message);
        string deviceIndex = "";
        string deviceType = "";
        string udn = "";
        string friendlyName = "";
        string manufacturer = ""; ;
        // Unlike the other fields, the two URLs default to null, so an absent URL can be told
        // apart from one given as empty.
        string manufacturerURL = null;
        string modelName = "";
        string modelURL = null;
        string modelNumber = "";
        string modelDescription = "";
        string serialNumber = "";
        string epc = "";
        List<Service> serviceList = new List<Service>();
        DescriptionLine line;

        // Required field: the first line must be top level with index 0. The comment may be left
        // empty, in which case position alone identifies the field; a different name throws.
        line = new DescriptionLine(description.ReadLine());
        if ((line.Level != 0) || (line.Index != 0))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
        }
        if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "X_DeviceIndex"))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'X_DeviceIndex' but was '" + line.Comment + "'");
        }
        deviceIndex = line.Value;

        // Indexes 1 to 4 follow the same pattern. A null line at end of input has level -1 and
        // fails the check, with a null RawLine as the message.
        line = new DescriptionLine(description.ReadLine());
        if ((line.Level != 0) || (line.Index != 1))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
        }
        if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "deviceType"))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'deviceType' but was '" + line.Comment + "'");
        }
        deviceType = line.Value;

        line = new DescriptionLine(description.ReadLine());
        if ((line.Level != 0) || (line.Index != 2))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
        }
        if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "UDN"))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'UDN' but was '" + line.Comment + "'");
        }
        udn = line.Value;

        line = new DescriptionLine(description.ReadLine());
        if ((line.Level != 0) || (line.Index != 3))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
        }
        if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "friendlyName"))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'friendlyName' but was '" + line.Comment + "'");
        }
        friendlyName = line.Value;

        line = new DescriptionLine(description.ReadLine());
        if ((line.Level != 0) || (line.Index != 4))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
        }
        if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "manufacturer"))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'manufacturer' but was '" + line.Comment + "'");
        }
        manufacturer = line.Value;

        // Optional field 5: if the next line is not top-level index 5, it is kept and tested below
        // as the required index 6. For example, text going from 4 straight to 6 leaves the URL
        // null.
        line = new DescriptionLine(description.ReadLine());
        if (line.Level == 0)
        {
          if (line.Index == 5)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "manufacturerURL"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'manufacturerURL' but was '" + line.Comment + "'");
            }
            manufacturerURL = line.Value;

            line = new DescriptionLine(description.ReadLine());
          }
        }
        // Index 6 is required whether or not 5 was present.
        if ((line.Level != 0) || (line.Index != 6))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
        }
        if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "modelName"))
        {
          throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'modelName' but was '" + line.Comment + "'");
        }
        modelName = line.Value;

        // Indexes 7 to 11 are optional. Each block consumes a line only when it matches; otherwise
        // the same line falls through to the next test. The text may therefore omit any of them
        // but not reorder them: an 8 followed by a 7 leaves the 7 unmatched, and parsing ends
        // there.
        line = new DescriptionLine(description.ReadLine());
        if (line.Level == 0)
        {
          if (line.Index == 7)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "modelNumber"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'modelNumber' but was '" + line.Comment + "'");
            }
            modelNumber = line.Value;

            line = new DescriptionLine(description.ReadLine());
          }
        }
        if (line.Level == 0)
        {
          if (line.Index == 8)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "modelDescription"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'modelDescription' but was '" + line.Comment + "'");
            }
            modelDescription = line.Value;

            line = new DescriptionLine(description.ReadLine());
          }
        }
        if (line.Level == 0)
        {
          if (line.Index == 9)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "modelURL"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'modelURL' but was '" + line.Comment + "'");
            }
            modelURL = line.Value;

            line = new DescriptionLine(description.ReadLine());
          }
        }
        if (line.Level == 0)
        {
          if (line.Index == 10)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "serialNumber"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'serialNumber' but was '" + line.Comment + "'");
            }
            serialNumber = line.Value;

            line = new DescriptionLine(description.ReadLine());
          }
        }
        if (line.Level == 0)
        {
          if (line.Index == 11)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "EPC"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'EPC' but was '" + line.Comment + "'");
            }
            epc = line.Value;
            line = new DescriptionLine(description.ReadLine());
          }
        }
        // Index 12 marks the start of the services and must carry no value. If the current line is
        // anything else, such as end of input (level -1) or an unexpected top-level index, the
        // method returns with an empty service list and reads no further lines.
        if (line.Level == 0)
        {
          if (line.Index == 12)
          {
            if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "serviceList"))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'serviceList' but was '" + line.Comment + "'");
            }
            if (!string.IsNullOrEmpty(line.Value))
            {
              throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "serviceList item mustn't have a value");
            }
            // End of input right after the service list header yields a device with no services.
            string serviceLine = description.ReadLine();
            line = serviceLine == null ? null : new DescriptionLine(serviceLine);
            // Each pass reads one service: level-1 lines with indexes 0, 1 and 2 in that order,
            // then an optional index 3. The loop ends only at end of input; any other line where a
            // new service should start throws.
            while (line != null)
            {
              string serviceIndex = "";
              string serviceType = "";
              string serviceId = "";
              string utv = "";
              // A service must start at level 1 with index 0; a level-2 or top-level line here
              // throws.
              if ((line.Level != 1) || (line.Index != 0))
              {
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
              }
              if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "X_ServiceIndex"))
              {
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'X_ServiceIndex' but was '" + line.Comment + "'");
              }
              serviceIndex = line.Value;

              // serviceType and serviceId are required; reaching end of input before either one
              // throws.
              line = new DescriptionLine(description.ReadLine());
              if ((line.Level != 1) || (line.Index != 1))
              {
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
              }
              if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "serviceType"))
              {
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'serviceType' but was '" + line.Comment + "'");
              }
              serviceType = line.Value;

              line = new DescriptionLine(description.ReadLine());
              if ((line.Level != 1) || (line.Index != 2))
              {
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line.RawLine);
              }
              if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "serviceId"))
              {
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'serviceId' but was '" + line.Comment + "'");
              }
              serviceId = line.Value;

              // The line after serviceId decides what happens next. A null line ends the list
              // after adding this service. An index-3 line is taken as the UTV and the next line
              // is read. Anything else is kept for the next pass to check as the start of a
              // service.
              string tempLine = description.ReadLine();
              if (tempLine != null)
              {
                line = new DescriptionLine(tempLine);
                if (line.Level == 1)
                {
                  if (line.Index == 3)
                  {
                    if (!string.IsNullOrEmpty(line.Comment) && (line.Comment != "UTV"))
                    {
                      throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected 'UTV' but was '" + line.Comment + "'");
                    }
                    utv = line.Value;

                    // After a UTV, end of input sets line to null, so the service is added and the
                    // loop ends.
                    tempLine = description.ReadLine();
                    if (tempLine != null)
                    {
                      line = new DescriptionLine(tempLine);
                    }
                    else
                    {
                      line = null;
                    }
                  }
                }
                // The service index text is parsed here; a non-numeric value raises a
                // FormatException, which the catch below wraps.
                serviceList.Add(new Service(int.Parse(serviceIndex), serviceType, serviceId, utv));
                utv = "";
              }
              else
              {
                serviceList.Add(new Service(int.Parse(serviceIndex), serviceType, serviceId, utv));
                line = null;
              }
            }

          }
        }
        return (new DeviceDescription(deviceIndex, deviceType, udn, friendlyName, manufacturer, manufacturerURL, modelName, modelURL, modelNumber, modelDescription, serialNumber, epc, serviceList, message));
      }
      catch (System.Exception x)
      {
        // TORVIMEXExceptions pass through unchanged. Any other exception, such as a
        // FormatException from int.Parse, is wrapped with DescriptionParsingError and its message.
        if (x is TORVIMEXException)
        {
          throw;
        }
        throw (new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, x.Message));
      }
    }
  }
}
