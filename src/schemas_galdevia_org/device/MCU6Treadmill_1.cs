namespace TORVIMEX.schemas_galdevia_org.device
{
    using System;
    using TORVIMEX.Level2;
    using TORVIMEX.Core.Description;
    using TORVIMEX.Transport;
    using System.Collections.Generic;
    using TORVIMEX.Core;
    using CodeGenerator;
    using TORVIMEX.Core.Exception;
    using System.Collections.ObjectModel;

    /// <summary>
    /// This device model is a generated wrapper class, which represents a device
    /// instance of the device model 'MCU6Treadmill' in version '1'.
    /// 
    /// That instance has to be connected with the main electronic circuit and
    /// every used service has to be opened before the functions can be used.
    /// </summary>
    public class MCU6Treadmill_1 : IDMCU6Treadmill_1, IDeviceObjectV4
    {
        #region private members

        //all service objects of this device
        private Dictionary<string, IServiceObjectV4> MyServiceObjects = new Dictionary<string, IServiceObjectV4>();

        //the torvimex device object, which represents the 'real' device instance in the .NET framework
        private IDevice MyTORVIMEXDevice = null;

        #endregion //private members

        /// <summary>
        /// Constructor
        /// 
        /// Before the first instance is created the Description Cache should be initialized with all described models.
        /// </summary>
        public MCU6Treadmill_1()
        {
            //First of all the description cache should be used as cache ;-)
            DescriptionCache.GetInstance.UseCache = true;

            //next the cache should be initialized with all known descriptions for performance reasons
            //the added descriptions are local available and have not to be requested by the models remote url parameter

            DescriptionCache.GetInstance.AddDescription(Description.DescriptionTypes.RootDescription, 0, jalveFen.StaticCosocmV4Texts.DeviceType, jalveFen.StaticCosocmV4Texts.RootDescription);

            DescriptionCache.GetInstance.AddDescription(Description.DescriptionTypes.DeviceDescription, 0, jalveFen.StaticCosocmV4Texts.DeviceType, jalveFen.StaticCosocmV4Texts.DeviceDescription);

            DescriptionCache.GetInstance.AddDescription(Description.DescriptionTypes.ServiceDescription, 0, jalveFen.StaticCosocmV4Texts.DeviceType, jalveFen.StaticCosocmV4Texts.BasicControlServiceDescription);

        }

        /// <summary>
        /// Gets the transport object the device was created from
        /// 
        /// This method can be used, to 'clone' or 'copy' connections. 
        /// 
        /// For example, if multicasting is used, an existing transport object can be used to create a new (fast) connection.
        /// 
        /// This again can be used, to connect to the same device object remotely, without the effort of a new connection opening.
        /// And, with a new protocol, RPC based device objects can be connected within the my main communication method of this device object.
        /// </summary>
        /// <returns></returns>
        public ITransport GetTransportObject()
        {
            if (MyTORVIMEXDevice != null)
            {
                return MyTORVIMEXDevice.GetTransportObject;
            }
            return null;
        }

        /// <summary>
        /// The connection status of the device object.
        /// 
        /// If the device is connected, an event is raised with the current value
        /// 
        /// At the moment the status is read from a parent device. If no parent device is available, 'Unkown' is returned
        /// </summary>
        public TORVIMEX.Core.ConnectionStatus ConnectionStatus
        {
            get
            {
                if (MyTORVIMEXDevice == null)
                {
                    throw new Exception("You must first connect to the device");
                }
                return MyTORVIMEXDevice.CurrentConnectionStatus;
            }
        }

        /// <summary>
        /// Gets the internal TORVIMEX device object. 
        /// 
        /// If the device was never conected, the return value is null.
        /// </summary>
        public IDevice TORVIMEXDevice
        {
            get
            {
                return MyTORVIMEXDevice;
            }
        }

        /// <summary>
        /// Gets a single service object by looking at the serviceId string.
        /// 
        /// If it does not exist in this device from the device model, an exception is thrown.
        /// 
        /// If the serviceId of this device is part of, the result can be found.
        /// In the case of nested devices, it is possible, that the serviceId of the parent is part of for example.
        /// </summary>
        /// <param name="serviceId">the serviceId of the requested service object</param>
        /// <returns>the requested service object</returns>
        public IServiceObjectV4 this[String serviceId]
        {
            get
            {
                // test for complete string after fail use only end of string, serviceId is unique in same domain
                if (this.MyServiceObjects.ContainsKey(serviceId))
                {
                    return this.MyServiceObjects[serviceId];
                }
                int i = serviceId.IndexOf("serviceId:");
                if (i == -1)
                    throw new TORVIMEXException("service '" + serviceId + "' not found");
                string s = serviceId.Substring(i);

                foreach (IServiceObjectV4 serviceObject in this.MyServiceObjects.Values)
                {
                    i = serviceObject.ServiceId.IndexOf("serviceId:");
                    if (i != -1 && serviceObject.ServiceId.Substring(i).Equals(s))
                    {
                        return serviceObject;
                    }
                }
                throw new TORVIMEXException("service '" + serviceId + "' not found");
            }
        }

        /// <summary>
        /// Gets all services from this device object
        /// </summary>
        public ICollection<IServiceObjectV4> Services
        {
            get
            {
                IList<IServiceObjectV4> tmpServices = new List<IServiceObjectV4>();
                foreach (IServiceObjectV4 serviceObject in this.MyServiceObjects.Values)
                {
                    tmpServices.Add(serviceObject);
                }
                return new ReadOnlyCollection<IServiceObjectV4>(tmpServices);
            }
        }

        /// <summary>
        /// Loads the Device description from the service provider
        /// 
        /// This can also be done with the DescriptionCache class
        /// 
        /// This method throws an exception if for example a timeout occures
        /// </summary>
        public void LoadDevice()
        {
            if (MyTORVIMEXDevice == null)
            {
                throw new NullReferenceException("You must first connect to a device!");
            }

            MyTORVIMEXDevice.LoadDevice();
        }

        /// <summary>
        /// True if the device description was loaded
        /// </summary>
        public bool DeviceLoaded
        {
            get
            {
                if (MyTORVIMEXDevice == null)
                    throw new NullReferenceException("You must first connect to a device!");

                return MyTORVIMEXDevice.DeviceLoaded;
            }
        }

        /// <summary>
        /// Gets the device type of this device object
        /// </summary>
        public String DeviceType
        {
            get
            {
                if (this.MyTORVIMEXDevice == null)
                {
                    throw new Exception("You must first connect to the device");
                }

                return MyTORVIMEXDevice.Type;
            }
        }

        /// <summary>
        /// Gets the protocol parameter of this device object.
        /// 
        /// This is for information only, may have changed since last connect.
        /// </summary>
        /// <returns></returns>
        public ProtocolOptions GetProtocolParameter()
        {
            return MyTORVIMEXDevice.GetProtocolParameter;
        }

        /// <summary>
        /// Connect this device object to the hardware device
        /// 
        /// If the parameters are wrong an exception will be thrown, otherwise true is returned.
        /// 
        /// The first found device with the correct device primary type and no more services will be stored
        /// </summary>
        /// <param name="transportObject">transport mechanism and parameters to connect to the remote device</param>
        /// <param name="protocolParameter">protocol configuration</param>
        public void Connect(ITransport transportObject, ProtocolOptions protocolParameter)
        {
            // a device connected before is let go first
            Disconnect();
            IDeviceFinder df = DeviceFinder.GetInstance;

            //create a transport object, that servers as source for the remote work
            List<ITransport> tmpTransport = new List<ITransport>();
            bool first = false;
            tmpTransport.Add(transportObject);

            IEnumerator<IDevice> e = df.FindByType(new Uri("urn:schemas-galdevia-org:device:MCU6Treadmill:1"), tmpTransport, protocolParameter).GetEnumerator();
            if (!e.MoveNext())
            {
                e = df.FindByType(new Uri("urn:schemas-galdevia-org:device:MCU5Treadmill:1"), tmpTransport, protocolParameter).GetEnumerator();
                if (!e.MoveNext())
                {
                    throw new Exception("No MCU5 or MCU6 device found");
                }
            }
            //use the only first device.
            lock (this)
            {
                MyTORVIMEXDevice = e.Current;
            }


            //an error occured
            if (MyTORVIMEXDevice == null)
            {
                string ExceptionString = "";
                throw new Exception("No device found: " + ExceptionString);
            }

            //Walk through all XDODP services of this device and create service instances of them
            foreach (IService s in MyTORVIMEXDevice.Services)
            {
                // this is the service type for this model, create it always.

                IServiceObjectV4 sObject = null;
                if (s.Id.EndsWith("BasicControl"))
                {

                    //work container for a version analyzing
                    string sTypeWork;
                    string sTypeVersion;
                    int iTypeIndex;
                    iTypeIndex = s.ServiceTypeIdentifier.LastIndexOf(":");
                    if (iTypeIndex < 0)
                    {
                        throw new Exception("service type string is incorrect");
                    }
                    sTypeWork = s.ServiceTypeIdentifier.Substring(0, iTypeIndex);
                    sTypeVersion = s.ServiceTypeIdentifier.Substring(iTypeIndex + 1);

                    if (sObject == null)
                    {
                        sObject = new TORVIMEX.schemas_galdevia_org.service.BasicControlService(s);
                    }
                    first = true;
                }

                if (sObject != null)
                {
                    MyServiceObjects.Add(sObject.ServiceId, sObject);
                }
            }

            //no service found, initialization is not possible
            if (!first)
            {
                try
                {
                    //close the device and all services
                    if (MyTORVIMEXDevice != null)
                        MyTORVIMEXDevice.Dispose();

                    MyTORVIMEXDevice = null;
                }
                catch (System.Exception)
                {
                }

                //and throw an exception, that no service type was found
                throw new Exception("No device found: Basic service not available");
            }
        }

        /// <summary>
        /// Disconnects the main electronic circuit device object by 
        /// disposing the TORVIMEX device object followed by cleanup of the service holding list
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                if (MyTORVIMEXDevice != null)
                {
                    MyTORVIMEXDevice.Dispose();
                }
                MyTORVIMEXDevice = null;
                MyServiceObjects.Clear();
            }
        }


        /// <summary>
        /// This method can be used, if the device was found by a static class, so that it has not to be connected
        /// 
        /// At the moment the device must be initialized outside, with a special transport object and the local object is used, for all further methods.
        /// 
        /// In general, all services are imported and initialized too. This may change, and instead of an easy assignment of the torvimex device object,
        /// a call back should be used to create the sercive instances by the service factory.
        /// </summary>
        /// <param name="device">an already connected torvimex device object</param>
        [Obsolete("Do not use this alternative constructor. It exposes an API that will be removed!", false)]
        public void Connect(IDevice device)
        {
            this.MyTORVIMEXDevice = device;

            //Walk through all XDODP services of this device and create service instances of them

            foreach (IService s in MyTORVIMEXDevice.Services)
            {
                // this is the service type for this model, create it always.

                IServiceObjectV4 sObject = null;
                if (s.Id.EndsWith("BasicControl"))
                {
                    sObject = new TORVIMEX.schemas_galdevia_org.service.BasicControlService(s);

                }

                if (sObject != null)
                {
                    MyServiceObjects.Add(sObject.ServiceId, sObject);
                }
            }

            if (MyServiceObjects.Count == 0)
            {
                throw new Exception("service id not found: device: 'urn:schemas-galdevia-org:device:MCU6Treadmill:1' service: 'BasicControl'");
            }

        }

        /// <summary>
        /// disposes the torvimex device object
        /// </summary>
        public void DisposeDevice()
        {
            if (MyTORVIMEXDevice != null)
            {
                MyTORVIMEXDevice.Dispose();
            }
        }

    }

}
