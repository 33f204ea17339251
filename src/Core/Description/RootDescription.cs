using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using TORVIMEX.Core;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
    /// <summary>
    /// The rootdescription is implemented in this class
    /// </summary>
    public class RootDescription : Description
    {
        /// <summary>
        /// Specified max message length for the performed connection
        /// </summary>
        private string MyMaxRequestLength;
        /// <summary>
        /// Current description type received during protocol initiaslization
        /// </summary>
        private string MyDescriptionType;
        /// <summary>
        /// Current major version received during protocol initiaslization
        /// </summary>
        private string MyMajorVersion;
        /// <summary>
        /// Current minor version received during protocol initiaslization
        /// </summary>
        private string MyMinorVersion;
        /// <summary>
        /// Current list of devices received during protocol initiaslization
        /// </summary>
        private List<Device> MyDeviceList;

        /// <summary>
        /// Put the original message here, if needed
        /// </summary>
        public string OriginalMessage;

        /// <summary>
        /// Specified max message length for the performed connection
        /// <value>max message length</value>
        /// </summary>
        public string MaxRequestLength
        {
            get { return MyMaxRequestLength; }
        }

        /// <summary>
        /// Description type from the description
        /// <value>description type</value>
        /// </summary>
        public string DescriptionType
        {
            get { return MyDescriptionType; }
        }

        /// <summary>
        /// Major version from description
        /// <value>major version</value>
        /// </summary>
        public string MajorVersion
        {
            get { return MyMajorVersion; }
        }

        /// <summary>
        /// Minor version from description
        /// <value>minor version</value>
        /// </summary>
        public string MinorVersion
        {
            get { return MyMinorVersion; }
        }

        /// <summary>
        /// Device list sent in the description
        /// <value>device list</value>
        /// </summary>
        public List<Device> DeviceList
        {
            get { return MyDeviceList; }
        }

        public static Description FromString(string rmessage)
        {
            string sMessageString = rmessage;
            try
            {
                StringReader sr = new StringReader(sMessageString);

                //Defaults (in case optional values are ommited)
                string sMajorVersion = "";
                string sMinorVersion = "";
                string sX_DeviceIndex = "-1";
                string sDeviceType = "";
                string sUDN = "";
                string sMaxRequestLength = "";
                string sDescriptionType = "";
                List<Device> DeviceList = new List<Device>();

                //Sample description
                //-SERVER
                //+0 descriptionType X_COMDESCR
                //+0 majorVersion    1
                //+0 minorVersion    0
                //+0 maxRequestLength 65535
                //+0 rootDevice
                //+1 X_DeviceIndex   0
                //+1 deviceType      <device type urn>
                //+1 UDN <device uuid>

                DescriptionLine l = new DescriptionLine(sr.ReadLine());
                if ((l.Level != 0) || (l.Index != 0))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "descriptionType"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'descriptionType' but was '" + l.Comment + "'");
                }
                sDescriptionType = l.Value;

                l = new DescriptionLine(sr.ReadLine());
                if ((l.Level != 0) || (l.Index != 1))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "majorVersion"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'majorVersion' but was '" + l.Comment + "'");
                }
                sMajorVersion = l.Value;

                l = new DescriptionLine(sr.ReadLine());
                if ((l.Level != 0) || (l.Index != 2))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "minorVersion"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'minorVersion' but was '" + l.Comment + "'");
                }
                sMinorVersion = l.Value;

                l = new DescriptionLine(sr.ReadLine());
                if ((l.Level == 0) && (l.Index == 3))
                {
                    if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "maxRequestLength"))
                    {
                        throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                            "expected 'maxRequestLength' but was '" + l.Comment + "'");
                    }
                    sMaxRequestLength = l.Value;
                    l = new DescriptionLine(sr.ReadLine());
                }

                if ((l.Level != 0) || (l.Index != 4))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "rootDevice"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'rootDevice' but was '" + l.Comment + "'");
                }
                if (!String.IsNullOrEmpty(l.Value))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "deviceList item mustn't have a value");
                }

                l = new DescriptionLine(sr.ReadLine());
                if ((l.Level != 1) || (l.Index != 0))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "X_DeviceIndex"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'X_DeviceIndex' but was '" + l.Comment + "'");
                }
                sX_DeviceIndex = l.Value;

                l = new DescriptionLine(sr.ReadLine());
                if ((l.Level != 1) || (l.Index != 1))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "deviceType"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'deviceType' but was '" + l.Comment + "'");
                }
                sDeviceType = l.Value;

                l = new DescriptionLine(sr.ReadLine());
                if ((l.Level != 1) || (l.Index != 2))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, l.RawLine);
                }
                if ((!String.IsNullOrEmpty(l.Comment)) && (l.Comment != "UDN"))
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,
                        "expected 'UDN' but was '" + l.Comment + "'");
                }
                sUDN = l.Value;

                Device dItem = new Device(int.Parse(sX_DeviceIndex), sDeviceType, sUDN);
                DeviceList.Add(dItem);

                return new RootDescription(sDescriptionType, sMajorVersion, sMinorVersion, sMaxRequestLength, DeviceList, sMessageString);
            }
            catch (System.Exception ex)
            {
                if (ex is TORVIMEXException)
                    throw;
                throw new TORVIMEXException("", ex);
            }
        }

        private RootDescription(string descriptionType, string majorVersion, string minorversion, string maxRequestLength, List<Device> devices, string message)
        {
            OriginalMessage = message;

            MyDescriptionType = descriptionType;
            MyMajorVersion = majorVersion;
            MyMinorVersion = minorversion;
            MyMaxRequestLength = maxRequestLength;
            MyDeviceList = devices;
        }

        /// <summary>
        /// Device structure which is used in the device list one time for every device
        /// </summary>
        public struct Device
        {
            /// <summary>
            /// Device index in the opposite device
            /// </summary>
            private int MyDeviceIndex;
            /// <summary>
            /// Device type
            /// </summary>
            private string MyDeviceType;
            /// <summary>
            /// Unique device number
            /// </summary>
            private string MyUDN;

            /// <summary>
            /// Device index in the opposite device
            /// <value>device index</value>
            /// </summary>
            public int DeviceIndex
            {
                get { return MyDeviceIndex; }
            }

            /// <summary>
            /// Device type
            /// <value>device type</value>
            /// </summary>
            public string DeviceType
            {
                get { return MyDeviceType; }
            }

            /// <summary>
            /// Unique device number
            /// <value>device UDN</value>
            /// </summary>
            public string UDN
            {
                get { return MyUDN; }
            }

            /// <summary>
            /// Initializing constructor
            /// </summary>
            /// <param name="x_DeviceIndex">device index in the opposite device</param>
            /// <param name="deviceType">device type</param>
            /// <param name="udn">unique device number</param>
            public Device(int x_DeviceIndex, string deviceType, string udn)
            {
                MyDeviceType = deviceType;
                MyDeviceIndex = x_DeviceIndex;
                MyUDN = udn;
            }
        }
    }
}
