namespace TORVIMEX.Level1
{
    using System.Collections.Generic;

    using TORVIMEX.Core.Description;
    using TORVIMEX.Core.Exception;
    using TORVIMEX.Transport;

    /// <summary>
    /// This object is needed to find all available devices.
    /// </summary>
    public class DeviceFinder : IFind
    {
        #region Singleton

        /// <summary>
        /// The instance
        /// </summary>
        private static DeviceFinder TheInstance = null;

        /// <summary>
        /// The lock object
        /// </summary>
        private static object LockMe = new object();
        
        /// <summary>
        /// Prevents a default instance of the <see cref="DeviceFinder"/> class from being created.
        /// </summary>
        private DeviceFinder()
        {
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static DeviceFinder GetInstance
        {
            get
            {
                lock (LockMe)
                {
                    if (TheInstance == null)
                    {
                        TheInstance = new DeviceFinder();
                    }
                    return TheInstance;
                }
            }
        }
        
        #endregion

        /// <summary>
        /// This method should be used to find all available devices.
        /// </summary>
        /// <returns>DeviceInformation collection containing information about all found devices.</returns>
        public IDevicesInformation FindAllDevices(IEnumerable<ITransport> xdopcoms, Core.ProtocolOptions protocolParameter)
        {
            if(xdopcoms == null)
            {
                throw new InvalidArgumentException("At least one argument is invalid");
            }
            List<IDeviceInformation> devices = new List<IDeviceInformation>();
            Core.Core core = Core.Core.GetInstance;
            
            foreach(ITransport xc in xdopcoms)
            {
                int myTransportID = -1;
                try
                {
                    myTransportID = core.CreateNewConnection(xc, protocolParameter, true); 
                    if(myTransportID == -1)
                    {
                        continue;
                    }
                
                    DeviceDescription desc = null;
                    // try to retrieve the DeviceDescription MyTORVIMEXDescripiton of the device
                    // does not come from the cache because cache is only done in device object!
                    try
                    {
                        desc = ((DeviceDescription)core.GetDescription(myTransportID, 0,
                                                                       Core.Description.Description.DescriptionTypes.
                                                                           DeviceDescription));
                    }
                    catch (ConnectionException)
                    {
                        core.DisposeTransportID(myTransportID);
                        throw;
                    }
                    catch (TORVIMEXException)
                    {
                        Core.Core.GetInstance.DisposeTransportID(myTransportID);
                        myTransportID = -1;
                        throw;
                    }
                    //add the device
                    devices.Add(new DeviceInformation(desc.DeviceType, desc.UDN));
                    core.DisposeTransportID(myTransportID);
                }
                catch(System.Exception)
                {
                    try
                    {
                        if (myTransportID != -1)
                        {
                            core.DisposeTransportID(myTransportID);
                        }
                    }
                    catch (InvalidArgumentException)
                    {
                        //if no transport is mapped to it, ignore it.
                    }
                }
            }
          
            return new DevicesInformation(devices);   
        }

        /// <summary>
        /// Find all devices of a given type.
        /// </summary>
        /// <param name="torvimexType">The desired type.</param>
        public int[] FindByType(IEnumerable<ITransport> xdopcoms, string torvimexType, Core.ProtocolOptions protocolParameter)
        {
            if (torvimexType == null || xdopcoms == null)
            {
                throw new InvalidArgumentException("At least one argument is invalid");
            }


            List<int> retList = new List<int>();
            bool newCreated = true;
            foreach (ITransport xc in xdopcoms)
            {
                //Create a new connection for this subdevice/transport
                //but don't retire its ID
                //This ID is closed after FindByType
                int newIndex = -1;
                int[] possibleNewIDs = null;
                try
                {
                    //DeviceDetails not cached here! 
                    newIndex = Core.Core.GetInstance.CreateNewConnection(xc, protocolParameter, true);
                    if (newIndex == -1)
                    {
                        continue;
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("FindByType could not create connection: " + ex.Message + ", " + ex.StackTrace);
                }
                try
                {
                    if (newIndex != -1)
                    {
                        possibleNewIDs = FindByType(newIndex, torvimexType, newCreated);
                    }
                }
                catch (System.Exception)
                {
                    //it's not the right device, skip it
                }

                if (possibleNewIDs != null)
                {
                    foreach (int i in possibleNewIDs)
                    {
                        //if there are multiple transports with the same DeviceTypeIdentifier
                        //the old transportID would appear multiple times in the retList BUT no FILTER is needed here!, because:
                        //everytime PossibleNewDevices is empty => no duplicates at this level s
                        retList.Add(i);
                    }
                }
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Finds all recursive chidren of the given type.
        /// Because all children have to be of the same device type as parent, it's sufficient to call GetDescription(transportID, 0)
        /// to get all wanted information.
        /// We have a max depth of 1.
        /// </summary>
        /// <param name="transportID">The transport ID.</param>
        /// <param name="torvimexType">The device type.</param>
        /// <param name="newCreated">is the connection newly created</param>
        private static int[] FindByType(int transportID, string torvimexType, bool newCreated)
        {
            Core.Core core = Core.Core.GetInstance;
            try
            {
                List<int> retList = new List<int>();
                //try to retrieve the DeviceDescription description of the device
                //later all child descriptions are got form cache in service and service objects if needed
                DeviceDescription desc = (DeviceDescription)
                    (DescriptionCache.GetInstance.GetDescription(0, Core.Description.Description.DescriptionTypes.DeviceDescription, torvimexType) ??
                    core.GetDescription(transportID, 0, Core.Description.Description.DescriptionTypes.DeviceDescription));


                
                //iterate trough all devices of type devicetype of the device(just one level deeper)
                List<string> deviceList = new List<string>();
                deviceList.Add(desc.DeviceType);
                foreach (string i in deviceList)
                {
                    //compare, if the device is a subtype of the given devicetype
                    //BUT the device can be instantiated from a higher version of the same base type
                    //e.g. it could happen that device should be a "match", but device version 2 instantiates a foo with version 3 in constructor, so foo has inheritat. Information
                    if (i.Substring(0, i.LastIndexOf(":")).Equals(torvimexType.Substring(0, torvimexType.LastIndexOf(":"))))
                    {
                        int myVersion;
                        if (int.TryParse(torvimexType.Substring(torvimexType.LastIndexOf(":") + 1), out myVersion) == false)
                        {
                            throw new TORVIMEXException("Type mismatch");
                        }
                        int otherVersion;
                        if (int.TryParse(i.Substring(i.LastIndexOf(":") + 1), out otherVersion) == false || otherVersion < myVersion)
                        {
                            throw new TORVIMEXException("Type mismatch");
                        }

                        retList.Add(transportID);
                    }
                }
                // if this device was newly created but we didnt found a match then cleanup all ressources
                if (newCreated == true && !retList.Contains(transportID))
                {
                    core.DisposeTransportID(transportID);
                }

                return retList.ToArray();
            }
            catch (System.Exception)
            {
                if (newCreated == true)
                {
                    core.DisposeTransportID(transportID);
                }
                throw;
            }
        }
    }
}
