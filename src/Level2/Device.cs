/*
 * Wraps one transport ID as a device. The constructor resets the connection once per transport,
 * resolves the device description, builds one Service per described service and marks the
 * connection as connected. Every other member passes the stored transport ID to the Core
 * singleton, which holds the connection status, protocol options and transport object for it.
 * LoadDevice and DeviceLoaded walk the service list the constructor builds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TORVIMEX.Core;
using TORVIMEX.Core.Description;
using TORVIMEX.Core.Exception;
using TORVIMEX.Transport;

namespace TORVIMEX.Level2
{
    internal class Device : IDevice
    { 

        /// <summary>
        /// Key for every Core call; Dispose releases it through Core.
        /// </summary>
        private int MyTransportID;
        private IServices MyServiceList;



        internal DeviceDescription MyDeviceDescription;




        /// <summary>
        /// Read from Core on each access, so it reflects the Connected flag set at the end of the
        /// constructor and any later change made through Core.
        /// </summary>
        public ConnectionStatus CurrentConnectionStatus
        {
            get { return Core.Core.GetInstance.GetConnectionStatus(MyTransportID); }

        }




        /// <summary>
        /// creates a Device from a transportID
        /// also builds a servicelist
        /// </summary>
        /// <param name="transportIdentifier"></param>
        internal Device(int transportIdentifier, string deviceType)
        {
            Core.Core core = Core.Core.GetInstance;

            // InitialConnectionResetDone lives in the shared connection status and is set before
            // the reset, so only the first Device built on a transport sends the reset; later ones
            // skip it.
            if (!core.GetConnectionStatus(transportIdentifier).InitialConnectionResetDone)
            {
                core.GetConnectionStatus(transportIdentifier).InitialConnectionResetDone = true;
                // send connection reset to root instance
                core.ResetConnection(transportIdentifier);
            }

            MyTransportID = transportIdentifier;

            if (MyDeviceDescription == null)
            {
                // The cache lookup by device type comes first; only on a miss is the description
                // requested from the device over the transport.
                MyDeviceDescription = (DeviceDescription)DescriptionCache.GetInstance.GetDescription(0, TORVIMEX.Core.Description.Description.DescriptionTypes.DeviceDescription, deviceType);
                if (MyDeviceDescription == null)
                {
                    MyDeviceDescription = (DeviceDescription)core.GetDescription(transportIdentifier, 0, TORVIMEX.Core.Description.Description.DescriptionTypes.DeviceDescription);
                }
            }




            //build service list
            Dictionary<String, Service> mServices = new Dictionary<String, Service>();

            foreach (TORVIMEX.Core.Description.Service service_ in MyDeviceDescription.ServiceList)
            {
                Service lookup = null;
				ServiceDescription serviceDesc = null;

                // Each service is checked against the description entry it was built from; a
                // mismatch in type or ID aborts construction with a parsing error.
                lookup = new Service(this,service_ , MyTransportID, service_.ServiceIndex, serviceDesc);
				// is our service the service we want it to be ? (maybe the request returns the wrong service)
				if(!lookup.ServiceTypeIdentifier.Equals(service_.ServiceType))
				{
					throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,"expected: "+service_.ServiceType+", was: "+lookup.ServiceTypeIdentifier);
				}
				if(!lookup.Id.Equals(service_.ServiceId))
				{
					throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError,"expected: "+service_.ServiceId+", was: "+lookup.Id);
				}
				
                // Keyed by ServiceId; a duplicate ID makes Dictionary.Add throw, which also aborts
                // construction.
                mServices.Add(service_.ServiceId, lookup);
            }

            this.MyServiceList = new Services(mServices);


            // Reached only when every service was built and checked.
            Core.Core.GetInstance.GetConnectionStatus(MyTransportID).Status = ConnectionStatus.ConnectionStatusFlag.Connected;




        }      

        public IServices Services
        { 

            

            get { return MyServiceList; }
        }

        public string Type
        {
            get
            {
                return MyDeviceDescription.DeviceType;
            }
        }
   
        public void Dispose()
        { 
            TORVIMEX.Core.Core.GetInstance.DisposeTransportID(MyTransportID);
        }

        public void ResetConnection()
        {
            TORVIMEX.Core.Core.GetInstance.ResetConnection(MyTransportID);
        }


        public ProtocolOptions GetProtocolParameter
        {
            get
            {
                 return TORVIMEX.Core.Core.GetInstance.GetProtocolParameter(MyTransportID);
            }
        }
  
        public ITransport GetTransportObject
        {
            get
            {
                 return TORVIMEX.Core.Core.GetInstance.GetTransportObject(MyTransportID);
            }
        }



        /// <summary>
        /// loads all services and all variables
        /// </summary>
        public void LoadDevice()
        {
            // Services already loaded are skipped, so calling this again loads only what is still
            // missing.
            foreach (Service service in this.MyServiceList)
            {
                if (!service.ServiceLoaded)
                {
                    service.LoadService();
                }
            }
        }

        /// <summary>
        /// checks if service was loaded properly
        /// </summary>
        /// <returns></returns>
        public bool DeviceLoaded
        {
            get
            {
                // True only when every service reports loaded; an empty service list yields true.
                foreach (Service service in this.MyServiceList)
                {
                    if (!service.ServiceLoaded)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }


}
