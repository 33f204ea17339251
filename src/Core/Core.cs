using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TORVIMEX.Core
{
    /**
     * @brief This class is used for all communication with other TORVIMEX Clients and Devices.
     * 
     * TORVIMEX.Core.Core only allows one instance of itself. The instance
     * can be gotten as shown below:
     * @code{.cs}
     * Core communicationCore = Core.GetInstance;
     * @endcode
     * 
     * Core implements the singleton pattern. Core does not implement any interface. The constructor
     * is private. To open a connection with another partner the method CreateNewConnection have to
     * be called. CreateNewConnection returns the identifier of the transport connection which is used for all following
     * methods as instance identifier to address the planed transport connection.
     * 
     * 
     * see @ref sec_TORVIMEX_Core_Examples_1 for examples. 
     */
    public class Core
    {
        /// <summary>
        /// delimiter character of a message within a stream oriented transport protocol
        /// </summary>
        public const char TORVIMEXDeliminator = '*';

        /// <summary>
        /// delimiter String of a message within a stream oriented transport protocol
        /// </summary>
        public const string TORVIMEXDeliminatorS = "*";

        /**
        *@brief Specifies if the TORVIMEX.core core has to add a checksum within all connections regardless of connection options
        *
        *if turned to true Core will compute and add a checksum for all connections regardless of their options.
        */
        public bool ChecksumIsMandatoryForceAll = false;

        private List<Helper.EventThread>  EventThreads;

        /// <summary>
        /// queue to hold all incorrect messages received by the transport layer
        /// </summary>
        private Queue<Messages.InvalidMessageMessage> IncorrectMessages; 

        /// <summary>
        /// a singleton instance of Core
        /// </summary>
        private static Core MyCore = null;

        /// <summary>
        /// helper object for the singleton pattern
        /// </summary>
        private static object Lockme = new object();
 
        /// <summary>
        /// maps the transport identifier like comport name to the class which holds the relevant parameters.
        /// </summary>

        private TransportObjectsList TransportParameters = new TransportObjectsList();


        /// <summary>
        /// holds the identifiers of disposed connections to inform the user about the new state
        /// </summary>
        private List<int> DisposedTransportIds = new List<int>();



        private static int TIMEOUTSENDQUEUE = 30000;


        /**
     * @name Singleton methods
     */
        //@{
        
        /**
         * @brief Returns an instance of the TORVIMEX.Core.Core singleton
         * 
         * @return An instance of the Core class.
         */
        public static Core  GetInstance
        {
            get
            {
                lock (Lockme)
                {
                    if (MyCore == null)
                    {
                    MyCore = new Core();
                    }
                  

                    return MyCore;
                }
            }
        }
        //@}


        /// <summary>
        /// constructor, made private to ensure that the instance identifier has to be retrieved by GetInstance method.
        /// </summary>
        private Core()
        {
            IncorrectMessages = new Queue<Messages.InvalidMessageMessage>();
            EventThreads = new List<TORVIMEX.Core.Helper.EventThread>();
        }

        /**
         * @name TORVIMEX Message Handled Event
         */
        ///@{


        /**
       * @brief Used to send a variable changed event to the user class.
       * 
        * @param[in] transportIdentifier Transport identifier to get the changed event from.
        * @param[in] serviceIndex Service index where variable resides in.
        * @param[in] newValue Changed value which includes new value and index of the variable.
       */
        public event EventHandler<Level1.VariableChangedEventArgs> VariableChanged;

        /// <summary>
        /// saves incorrect message received with index to an internal queue and forwards it to the dependent user application
        /// </summary>
        /// <param name="m">invalid message received</param>
        internal void AddInvalidMessage(Messages.InvalidMessageMessage m)
        {
            lock (IncorrectMessages)
            {
                IncorrectMessages.Enqueue(m);
            }

            if (InvalidMessagesChanged != null)
            {
                InvalidMessagesChanged(this, new System.EventArgs());
            }
        }

        /**
         * @brief Used to notify the user of the class that new invalid messages were received and can be retrieved
         * 
         * must subscribe to InvalidMessagesChanged of the TORVIMEX.Core.Core instance to get notified of the event
         * */
        public event EventHandler InvalidMessagesChanged;

        /**
         * @brief Used to retrieve all invalid messages received so far and not yer consumed
         * 
         * @return Returns a list of invalid messages which are of type TORVIMEX.Core.Messages.InvalidMessageMessage or empty if no messages are available.
         * */
        public List<Messages.InvalidMessageMessage> GetInvalidMessages()
        {
            List<Messages.InvalidMessageMessage> retVal = new List<Messages.InvalidMessageMessage>();

            lock (IncorrectMessages)
            {
                while (IncorrectMessages.Count > 0)
                {
                    retVal.Add(IncorrectMessages.Dequeue());
                }
            }
            return retVal;
        }


        ///@}
        /**
         * @name Internal methods
         */
        //@{


        /// <summary>
        /// gets the next id for a new transport connection
        /// </summary>
        private static int NewIdentifier
        {
            get
            {
                return System.Threading.Interlocked.Increment(ref MyActualId) - 1;
            }
        }

        /// <summary>
        /// creates new transport identifier for to savely add new connection and transmit user information
        /// </summary>
        private static int MyActualId = 0;


        /// <summary>
        /// Stores an event in a queue. A thread will send an event, if a message will be forwarded.
        /// Events will be send to the last receiver. 
        /// </summary>
        /// <param name="transportIdentifier">transport identifier for accessing the send queue</param>
        /// <param name="eventMessage">event which shall be send</param>
        internal void AddEvent(int transportIdentifier, Messages.EventMessage eventMessage)
        {
            Connection requestedconnection = TransportParameters[transportIdentifier];

            lock (requestedconnection.EventMessages)
            {
                if (requestedconnection.Subscriptions.Count > 0)  //Don't add any events if no subscriptions
                {

                    requestedconnection.EventMessages.Enqueue(eventMessage);
                    System.Threading.Monitor.PulseAll(requestedconnection.EventMessages);
                }
            }
        }


        /// <summary>
        /// Returns the protocol parameter for a given identifier.
        /// </summary>
        /// <param name="transportid"> identifier of the </param>
        /// <returns></returns>
        internal ProtocolOptions GetProtocolParameter(int transportid)
        {
            if (!TransportParameters.ContainsKey(transportid))
            {
                if (DisposedTransportIds.Contains(transportid))
                {
                    throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.InternalError, "transport connection was disposed earlier");
                }
                else
                {
                    throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.InternalError, "transport identifier unknown");
                }
            }

            return TransportParameters[transportid].MyProtocolParameter;
        }

        /// <summary>
        /// Stores transport identifier, used transport connection and protocol dependent parameters in a classes thread safe.
        /// </summary>
        /// <param name="comobject">transport object used for this connection</param>
        /// <param name="protocolParameter">parameters used for this protocol connection</param>
        /// <returns>transport identifier of the new created connection</returns>
        internal int CreateNewConnection(TORVIMEX.Transport.ITransport comobject, ProtocolOptions protocolParameter, bool directionToDevice)
        {

            // test if the transport object is already in the list
            lock (TransportParameters)
            {
                foreach (int id in TransportParameters.Keys)
                {
                    if (TransportParameters[id].Xdopcom.Equals(comobject))
                    {
                        return id;
                    }
                }
            }



            bool opened = true;
            if (!comobject.IsOpen())
            {
                opened = comobject.Open();
            }

            if (!opened)
            {
                return -1;
            }

            // add as new connection
            int conID = NewIdentifier;

            TORVIMEX.Core.Receiver myReceiver = new Receiver(comobject, conID, directionToDevice);

            lock (TransportParameters)
            {
                TransportParameters.Add(conID,
                    new Connection(
                        conID,
                        comobject,
                        myReceiver,
                        new ConnectionStatus(ConnectionStatus.ConnectionStatusFlag.Connected, conID),
                        protocolParameter,
                        directionToDevice
                    )
                );
            }

            if (!myReceiver.Start())
            {
                try
                {
                    comobject.Close();
                }
                catch (System.Exception)
                {
                    GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "Receiver could not be started!");
                }
                lock (TransportParameters)
                {
                    TransportParameters.Remove(conID);
                }

                return -1;
            }


            return conID;
        }


        /// <summary>
        /// Works as a dispose method to free all resources and inform receiver to shut down receiver thread
        /// </summary>
        /// <param name="transportIdentifier"></param>
        public void DisposeTransportID(int transportIdentifier)
        {

            if (TransportParameters.ContainsKey(transportIdentifier) == false)
            {
                if(DisposedTransportIds.Contains(transportIdentifier))
                {
                    return;
                }
                throw new Exception.InvalidArgumentException("No such id");
            }


            //Need to abort connection of this TransportId?
            try
            {
                int count = EventThreads.Count;

                for (int i = 0; i < count; i++)
                {
                    if (EventThreads.Count > i) //could possibly be, that the list was entirely 
                    {
                        try
                        {
                            TORVIMEX.Core.Helper.EventThread evThread = EventThreads[i];
                            if (evThread.myTransportIdentifier == transportIdentifier)
                            {
                                evThread.Abort();
                                evThread.Join(0);
                                EventThreads.Remove(evThread);
                            }
                        }catch (System.Threading.Tasks.TaskCanceledException)
                        {

                        }
                    }
                }

            }
            catch (System.Exception)
            {
            }


            try
            {
                Connection connection = null;
                lock (TransportParameters)
                {
                    //inform object and save some variable
                    connection = TransportParameters[transportIdentifier];
                    TransportParameters.Remove(transportIdentifier);
                    DisposedTransportIds.Add(transportIdentifier);
                }

                lock (connection.Receive.SyncObjectMessageReceive)
                {
                    try
                    {
                        connection.Receive.Abort();
                        connection.Receive.Join(1500);
                        //we wait a little to terminate
                    }
                    catch (System.Exception)
                    {

                    }
                    connection.Xdopcom.Close();
                    connection.Disposed = true;
                    connection.Status.Status = ConnectionStatus.ConnectionStatusFlag.Aborted;
                    System.Threading.Monitor.Pulse(connection.Receive.SyncObjectMessageReceive);
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {//aborted thread
            }

        }

        /// <summary>
        /// Returns the actual status informed by the receiver and used communication transport
        /// </summary>
        /// <param name="transportId">transport identifier to retrieve the corresponding transport object eg comport name</param>
        /// <returns></returns>
        public ConnectionStatus GetConnectionStatus(int transportId)
        {
            try
            {
                if (TransportParameters.ContainsKey(transportId))
                {
                    return TransportParameters[transportId].Status;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException )
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the specified raw receiver (more for debugging purposes)
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        internal Receiver GetReceiver(int connectionId)
        {
            lock (TransportParameters)
            {
                if (TransportParameters.ContainsKey(connectionId))
                {
                    return TransportParameters[connectionId].Receive;
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// gets a description for the specific type requested
        /// </summary>
        /// <param name="transportIdentifier">id of the transport layer</param>
        /// <param name="serviceIndex">service index value of the service to retrieve the root description for</param>
        /// <param name="type">type of the description to retrieve</param>
        /// <returns></returns>
        internal Description.Description GetDescription(int transportIdentifier, int serviceIndex, TORVIMEX.Core.Description.Description.DescriptionTypes type)
        {
            if (!TransportParameters.ContainsKey(transportIdentifier))
            {
                throw new Exception.InvalidArgumentException("Transport identifier unknown");
            }


            Messages.Message message = null;

            if (type.Equals(Description.Description.DescriptionTypes.DeviceDescription))
            {
                message = new Messages.Requests.DeviceDescriptionRequestMessage();
            }
            else if (type.Equals(Description.Description.DescriptionTypes.RootDescription))
            {
                message = new Messages.Requests.RootDescriptionRequestMessage();
            }
            else
            {
                message = new Messages.Requests.ServiceDescriptionRequestMessage(serviceIndex);
            }

            Messages.IMessage retMsg = SendAndReceive(transportIdentifier, message);

            Description.Description retVal = null;

            if (type.Equals(Description.Description.DescriptionTypes.DeviceDescription))
            {
                retVal = Description.DeviceDescription.MakeDescription(Encoding.UTF8.GetString(((Messages.Responses.DeviceDescriptionResponseMessage)retMsg).GetText()));
            }
            else if (type.Equals(Description.Description.DescriptionTypes.RootDescription))
            {
                retVal = Description.RootDescription.FromString(Encoding.UTF8.GetString(((Messages.Responses.RootDescriptionResponseMessage)retMsg).GetText()));
            }

            else
            {
                retVal = Description.ServiceDescription.MakeDescription(Encoding.UTF8.GetString(((Messages.Responses.ServiceDescriptionResponseMessage)retMsg).GetText()), ((Messages.Responses.ServiceDescriptionResponseMessage)retMsg).ServiceIndex);
            }

            return retVal;
        }

        //@}


        /**
        * @name Method to be called by application
        */
        //@{

        /// <summary>
        /// Converts all methods calls like setDeviceType with all their parameters into a TORVIMEX message and sends it through the transport layer. Afterwards waits for a response and forwards the answer to the user.
        /// </summary>
        /// <param name="transportIdentifier">id of the connection to send the torvimex message to</param>
        /// <param name="serviceIndex">Optional service to set it as the actual one, may be ignored</param>
        /// <param name="actionIndex">Action to invoke on the target device/service</param>
        /// <param name="varInArgs">Arguments to transmit of the variables for the requested action</param>
        /// <returns>list of level 1 types as return values</returns>
        public List<Level1.Level1Argument> InvokeAction(int transportIdentifier, int serviceIndex, int actionIndex, List<Level1.Level1Argument> varInArgs)
        {

            Messages.IMessage actionRequestMsg = new Messages.Requests.ActionRequestMessage(serviceIndex, actionIndex, varInArgs);

            Messages.IMessage retMsg = SendAndReceive(transportIdentifier, actionRequestMsg);

            return ((Messages.Responses.ActionResponseMessage)retMsg).OutArgs;
        }


        /// <summary>
        /// Converts method call QueryVariable into an TORVIMEX message and sends it through the transport layer. Afterwards waits for a response and 
        /// forwards the answer to the user.
        /// </summary>
        /// <param name="transportIdentifier">id of the connection to send the torvimex message to</param>
        /// <param name="serviceIndex">Service in which the variable resides</param>
        /// <param name="varIndex">Index of the requested variable</param>
        /// <returns>variable data of the define variable</returns>
        public Level1.TORVIMEXValue QueryVariable(int transportIdentifier, int serviceIndex, int varIndex)
        {
            if (transportIdentifier < 0)
            {
                throw new Exception.InvalidArgumentException("Transport id must be greater or equal 0");
            }

            Messages.IMessage queryRequestMsg = new Messages.Requests.QueryRequestMessage(varIndex, serviceIndex);

            Messages.IMessage retMsg = SendAndReceive(transportIdentifier, queryRequestMsg);

            return ((Messages.Responses.QueryResponseMessage)retMsg).VariableValue;
        }

        /// <summary>
        /// Converts method call UpdateVariable with variable id and value into TORVIMEX message and sends it transport
        /// </summary>
        /// <param name="transportIdentifier">id of the connection to send the torvimex message to</param>
        /// <param name="serviceIndex">Service in which the variable resides</param>
        /// <param name="varIndex">Identifier of the variable</param>
        /// <param name="varValue">New value to be transmitted</param>
        public void UpdateVariable(int transportIdentifier, int serviceIndex, int varIndex, Level1.TORVIMEXValue varValue)
        {
            if (transportIdentifier < 0)
            {
                throw new Exception.InvalidArgumentException("Transport id must be greater or equal 0");
            }

            Messages.IMessage updateRequestMessage = new Messages.Requests.UpdateRequestMessage(varIndex, varValue, serviceIndex);

            SendAndReceive(transportIdentifier, updateRequestMessage);
        }



        /// <summary>
        /// Removes the callback for the given variables, sends an unsubscription request once no subscription of the service is left and stops the event thread of the connection once no subscriptions are left
        /// </summary>
        /// <param name="transportID">transport to send the unsubscription request to</param>
        /// <param name="serviceIndex">service index to be unsubscribed</param>
        /// <param name="variableIndices">specific variables to be unsubscribed; empty for all subscribed variables</param>
        /// <param name="callback">callback method to handle response</param>
        public void UnSubscribeFromEvents(int transportID, int serviceIndex, int[] variableIndices, EventHandler<Level1.VariableChangedEventArgs> callback)
        {
            if (callback == null)
            {
                throw new Exception.InvalidArgumentException("Callback must be present");
            }


            if (transportID < 0)
            {
                throw new Exception.InvalidArgumentException("Transport identifier must be greater than 0");
            }
            else if (TransportParameters.ContainsKey(transportID) == false)
            {
                throw new Exception.InvalidArgumentException("Transport identifier is unknown");
            }
            else
            {
                Connection conToUpDate = TransportParameters[transportID];

                foreach (int i in variableIndices)
                {
                    conToUpDate.RemoveEventCallback(serviceIndex, i, callback);

                }

                List<int> localSub = new List<int>();


                Messages.Requests.UnsubscribeRequestMessage unSubMessage = new Messages.Requests.UnsubscribeRequestMessage(serviceIndex, localSub);

                if (!conToUpDate.Subscriptions.Exists(s => s.ServiceIndex == serviceIndex))
                {
                    SendAndReceive(transportID, unSubMessage);
                }



                if (conToUpDate.Subscriptions.Count == 0)
                {
                    foreach (TORVIMEX.Core.Helper.EventThread evThreadT in EventThreads)
                    {
                        if (evThreadT.myTransportIdentifier == transportID)
                        {
                            // dispose event thread
                            evThreadT.Abort();
                            evThreadT.Join(0);
                            EventThreads.Remove(evThreadT);
                            break;

                        }
                    }

                }
            }
        }


        /// <summary>
        /// sends a request to subscribe to changed variable on specific service index or variable
        /// </summary>
        /// <param name="transportID">id to identify underlying transport layer</param>
        /// <param name="serviceIndex"> service index</param>
        /// <param name="variableIndices">indices of the variables which changed event is requested; empty for all variables changed event to subscribe</param>
        /// <param name="callback">callback method to handle the event</param>
        public void SubscribeToEvents(int transportID, int serviceIndex, int[] variableIndices, EventHandler<Level1.VariableChangedEventArgs> callback)
        {
            if (callback == null)
            {
                throw new Exception.InvalidArgumentException("Callback must be present");
            }
            if (transportID < 0)
            {
                throw new Exception.InvalidArgumentException("Transport identifier must be greater than 0");
            }
            else if (TransportParameters.ContainsKey(transportID) == false)
            {
                throw new Exception.InvalidArgumentException("Transport identifier is unknown");
            }
            else
            {
                Connection conToUpDate = TransportParameters[transportID];



                if (!conToUpDate.DirectionFromClientToDevice)
                {
                    throw new Exception.InvalidArgumentException("Subscriptions only allowed form client to device side");
                }

                List<int> localSub = new List<int>();//always subscribe everything and let the user subscribe variables in the non torvimex way using this interface. Filtering done on 
                //client side application

                if (!conToUpDate.Subscriptions.Exists(s => s.ServiceIndex == serviceIndex))
                {
                    SendAndReceive(transportID, new Messages.Requests.SubscribeRequestMessage(serviceIndex, localSub));
                }



                Helper.EventThread evThr = null;

                if (conToUpDate.Subscriptions.Count == 0)
                {
                    evThr = new TORVIMEX.Core.Helper.EventThread(transportID, conToUpDate);
                    evThr.Start();
                    EventThreads.Add(evThr);
                }

                //in any case
                foreach (int i in variableIndices)
                {
                    conToUpDate.AddEventCallback(serviceIndex, i, callback);
                }
            }
        }


        /**
         * @brief A call to the method sends the service and variable index (in some cases index = 0) to the device. The device answers with a list of all variables and looks them up if there are any subscribers belonging to them.
         * 
         * 
         * @param transportIdentifier
         * @param serviceIndex
         * @return Returns a dictionary of int and bool. The int identifies the variableindex for a specific service and the bool indicates if there is any subscription for the variable.
         * */
        public Dictionary<int, bool> GetEventSubscriptionStatus(int transportIdentifier, int serviceIndex)
        {
            Messages.IMessage getSubRequestMsg = new Messages.Requests.GetSubscriptionRequestMessage(serviceIndex);

            Messages.Responses.GetSubscriptionResponseMessage retMsg = (Messages.Responses.GetSubscriptionResponseMessage)SendAndReceive(transportIdentifier, getSubRequestMsg);


            return retMsg.Variables;
        }


        /// <summary>
        /// prepares and sends out a new message and checks the response
        /// </summary>
        /// <param name="transportIdentifier">id of the connection to send the torvimex message to</param>
        /// <param name="message">message to send</param>
        /// <returns>retrieved message type</returns>/// 
        private Messages.IMessage SendAndReceive(int transportIdentifier, Messages.IMessage message)
        {
            if (message == null)
            {
                throw new Exception.InvalidArgumentException("message was null");
            }
            else if (TransportParameters.ContainsKey(transportIdentifier) == false)
            {
                if (DisposedTransportIds.Contains(transportIdentifier))
                {
                    throw new Exception.TORVIMEXException("transport connection was disposed earlier");
                }
                else
                {
                    throw new Exception.TORVIMEXException("transport identifier unknown");
                }
            }
            Connection myConnect = TransportParameters[transportIdentifier];

            if (myConnect.Status.Status == ConnectionStatus.ConnectionStatusFlag.Aborted)
            {
                throw new Exception.TORVIMEXException("Connection was aborted by previous action");
            }


            bool lockTaken = System.Threading.Monitor.TryEnter(myConnect.SyncObjectMessageSend, TIMEOUTSENDQUEUE);

            try
            {

                if (!lockTaken) //it is a serial connection where timeout is very large and there is no way this will happen anyways
                {

                    Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "torvimex sending timeout occured!");
                    throw new Exception.ConnectionException("sending timeout occurred!");
                }
                else if (myConnect.Status.Status == ConnectionStatus.ConnectionStatusFlag.Aborted)
                {
                    throw new Exception.ConnectionException("Connection aborted");
                }
                else if (myConnect.Status.Status != ConnectionStatus.ConnectionStatusFlag.Connected)
                {
                    throw new Exception.TORVIMEXException("Connection needs a reset first!");
                }

                Messages.IMessage retVal = null;

                object SyncObjectMessageReceive = myConnect.Receive.SyncObjectMessageReceive;


                lock (SyncObjectMessageReceive)
                {

                    if (myConnect.Status.Status == ConnectionStatus.ConnectionStatusFlag.Aborted)
                    {
                        throw new Exception.ConnectionException("Connection aborted");
                    }

                    if (myConnect.Status.SendAndReceiveWasAbortedBefore)
                    {
                        if (myConnect.Receive.CurrentMessageResponse == null)
                        {

                            double timetowaitAtLast = myConnect.MyProtocolParameter.MessageTimeout; //time which has to pass before we can actually resend again

                            DateTime
                                nowtime = DateTime.Now;

                            TimeSpan
                                duration = nowtime.Subtract(myConnect.Status.LastMessageSent);

                            double
                                stillNecessaryToPassMiliSecond = (timetowaitAtLast - duration.TotalMilliseconds);

                            if (stillNecessaryToPassMiliSecond > 0)
                            {
                                System.Threading.Monitor.Wait(myConnect.Receive.SyncObjectMessageReceive, (int)stillNecessaryToPassMiliSecond);
                            }

                            if (myConnect.Disposed)
                            {
                                throw new Exception.ConnectionException("Connection disposed");
                            }

                        }
                    }

                    myConnect.Status.SendAndReceiveWasAbortedBefore = false;

                    //actual sending
                    try
                    {
                        byte[] test = message.GetBytes(myConnect.MyProtocolParameter.SendDefaultIndices);

                        //add checksum
                        if (myConnect.MyProtocolParameter.ChecksumIsMandatory || ChecksumIsMandatoryForceAll)
                        {
                            Messages.Message.AddChecksum(ref test);
                        }
                        myConnect.Receive.CurrentMessageResponse = null;

                        lock (myConnect.Receive)
                        {
                            myConnect.Xdopcom.Send(test);

                            myConnect.Status.LastMessageSent = DateTime.Now;
                        }
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        myConnect.Status.SendAndReceiveWasAbortedBefore = true;
                        throw;
                    }
                    catch (System.Exception e)
                    {
                        Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "torvimex send failed: " + e.Message + e.StackTrace);
                        myConnect.Status.Status = ConnectionStatus.ConnectionStatusFlag.Aborted;
                        this.DisposeTransportID(myConnect.TransportID);
                        throw new Exception.ConnectionException("Couldn't send Message", e);
                    }

                    int timeSpan = myConnect.MyProtocolParameter.MessageTimeout;

                    if (
                        (message is Messages.Requests.DeviceDescriptionRequestMessage)
                        ||
                       ((message is Messages.Requests.ServiceDescriptionRequestMessage) && (timeSpan < myConnect.MyProtocolParameter.ServiceDescriptionMessageTimeout))
                       )
                    {
                        timeSpan = myConnect.MyProtocolParameter.ServiceDescriptionMessageTimeout;
                    }

                    try
                    {


                        //check if connection was aborted
                        if (myConnect.Status.Status == ConnectionStatus.ConnectionStatusFlag.Aborted)
                        {
                            throw new Exception.ConnectionException("Connection was aborted");
                        }

                        if (!System.Threading.Monitor.Wait(SyncObjectMessageReceive, timeSpan)) //needed to set MessageTimeout larger for debug purposes
                        {
                            if (myConnect.Disposed)
                            {
                                throw new Exception.ConnectionException("Connection aborted");
                            }
                            else if (myConnect.Receive.CurrentMessageResponse == null && myConnect.Status.Status == ConnectionStatus.ConnectionStatusFlag.Aborted)
                            {
                                throw new Exception.ConnectionException("Connection was aborted");
                            }
                        }
                        else
                        {
                            retVal = myConnect.Receive.CurrentMessageResponse;
                        }
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        myConnect.Status.SendAndReceiveWasAbortedBefore = true;
                        throw;
                    }
                }
                if (myConnect.Receive.CurrentMessageResponse == null)
                {

                    lock (TransportParameters)
                    {
                        if (myConnect.Status.Status != ConnectionStatus.ConnectionStatusFlag.Aborted) //will be aborted during next dispose call so I call it later
                        {
                            myConnect.Status.Status = ConnectionStatus.ConnectionStatusFlag.Aborted;
                        }
                    }


                    Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "torvimex no response for request received!");

                    throw new Exception.ConnectionException(Exception.ConnectionException.ErrorCodes.ConnectionTimeoutOccured, "No response received!");
                }

                retVal = myConnect.Receive.CurrentMessageResponse;


                if (retVal.GetType().Name == "ErrorResponseMessage")
                {
                    Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "Device sind error response: " + (((Messages.Responses.ErrorResponseMessage)retVal).ErrorCode) + ", " + (((Messages.Responses.ErrorResponseMessage)retVal).ErrorText));
                    throw new Exception.DeviceErrorException(int.Parse(((Messages.Responses.ErrorResponseMessage)retVal).ErrorCode), Exception.ErrorCodeEnum.DeviceError, "Device send error response: " + (((Messages.Responses.ErrorResponseMessage)retVal).ErrorText));
                }
                //check if received messages have the right type


                switch (message.GetType().Name)
                {
                    case "SetDeviceTypeRequestMessage":
                        {
                            if (!(retVal is Messages.Responses.SetDeviceTypeResponseMessage))
                            {
                                throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                            }
                            break;
                        }
                    case "ActionRequestMessage":
                        if (retVal is Messages.Responses.ActionResponseMessage)
                        {
                            if (((Messages.Responses.ActionResponseMessage)retVal).ActionIndex != ((Messages.Requests.ActionRequestMessage)message).ActionIndex)
                            {
                                throw new Exception.TORVIMEXException("Action index from reply doesn't match to request");
                            }
                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "UpdateRequestMessage":
                        if (retVal is Messages.Responses.UpdateResponseMessage)
                        {
                            if (((Messages.Responses.UpdateResponseMessage)retVal).MainIndex != ((Messages.Requests.UpdateRequestMessage)message).VariableIndex)
                            {

                                throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongIndex);
                            }

                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "QueryRequestMessage":
                        if (retVal is Messages.Responses.QueryResponseMessage)
                        {
                            if (((Messages.Responses.QueryResponseMessage)retVal).VariableIndex != ((Messages.Requests.QueryRequestMessage)message).VariableIndex)
                            {
                                throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongIndex);
                            }

                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;

                    case "GetSubscriptionRequestMessage":
                        if (retVal is Messages.Responses.GetSubscriptionResponseMessage)
                        {
                            if (((Messages.Responses.GetSubscriptionResponseMessage)retVal).ServiceIndex != ((Messages.Requests.GetSubscriptionRequestMessage)message).ServiceIndex)
                            {
                                throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongIndex);
                            }

                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;


                    case "SubscribeRequestMessage":
                        if (retVal is Messages.Responses.SubscribeResponseMessage)
                        {
                            if (((Messages.Responses.SubscribeResponseMessage)retVal).ServiceIndex != ((Messages.Requests.SubscribeRequestMessage)message).ServiceIndex)
                            {
                                throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongIndex);
                            }

                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;

                    case "UnsubscribeRequestMessage":
                        if (retVal is Messages.Responses.UnsubscribeResponseMessage)
                        {
                            if (((Messages.Responses.UnsubscribeResponseMessage)retVal).ServiceIndex != ((Messages.Requests.UnsubscribeRequestMessage)message).ServiceIndex)
                            {
                                throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongIndex);
                            }

                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "ResetRequestMessage":
                        if (!(retVal is Messages.Responses.ResetResponseMessage))
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "RootDescriptionRequestMessage":
                        if (!(retVal is Messages.Responses.RootDescriptionResponseMessage))
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "DeviceDescriptionRequestMessage":
                        if (!(retVal is Messages.Responses.DeviceDescriptionResponseMessage))
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "ClientDescriptionRequestMessage":
                        if (!(retVal is Messages.Responses.ClientDescriptionResponseMessage))
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    case "ServiceDescriptionRequestMessage":
                        if (retVal is Messages.Responses.ServiceDescriptionResponseMessage)
                        {
                            if (((Messages.Responses.ServiceDescriptionResponseMessage)retVal).ServiceIndex != ((Messages.Requests.ServiceDescriptionRequestMessage)message).ServiceIndex)
                            {
                                throw new Exception.TORVIMEXException("Service index from reply doesn't match to request");
                            }

                        }
                        else
                        {
                            throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.WrongMessageType, "reply was: " + retVal.GetType().ToString());
                        }

                        break;
                    default:
                        throw new Exception.TORVIMEXException(Exception.ErrorCodeEnum.InternalError, "");
                }
                return retVal;
            }
            catch (System.Exception )
            {
                throw;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(myConnect.SyncObjectMessageSend);
                }
            }



        }

        /// <summary>
        /// Sends out an torvimex message via transport layer within a specific protocol the client.
        /// </summary>
        /// <param name="transportIdentifier">transport identifier of the connection to send the message to</param>
        /// <param name="message">message to send</param>
        /// <returns></returns>
        internal void SendTORVIMEXMessageFromDeviceToClient(int transportIdentifier, Messages.IMessage message)
        {
            try
            {
                if (message == null)
                {
                    throw new Exception.InvalidArgumentException("message was null");
                }

                if (!TransportParameters.ContainsKey(transportIdentifier))
                {
                    if (DisposedTransportIds.Contains(transportIdentifier))
                    {
                        throw new Exception.TORVIMEXException("transport connection was disposed earlier");
                    }
                    else
                    {
                        throw new Exception.TORVIMEXException("transport identifier unknown");
                    }
                }
                Connection myConnect = TransportParameters[transportIdentifier];

                //Sending queue stuff only for receive parameterized receivers;
                if (myConnect.DirectionFromClientToDevice)
                {
                    throw new Exception.TORVIMEXException("Connection is from client to device. Sending events not supported");
                }


                bool lockTaken = System.Threading.Monitor.TryEnter(myConnect.SyncObjectMessageSend, TIMEOUTSENDQUEUE);

                try
                {
                    if (!lockTaken)
                    {
                        throw new Exception.ConnectionException("sending timeout occurred!");
                    }
                    else
                    {

                        //actual sending
                        try
                        {
                            myConnect.Receive.CurrentMessageResponse = null;
                            byte[] test = message.GetBytes(myConnect.MyProtocolParameter.SendDefaultIndices);

                            //add checksum
                            if (myConnect.MyProtocolParameter.ChecksumIsMandatory || ChecksumIsMandatoryForceAll)
                            {
                                Messages.Message.AddChecksum(ref test);
                            }
                            myConnect.Xdopcom.Send(test);


                            myConnect.Status.LastMessageSent = DateTime.Now;
                        }
                        catch (System.Exception e)
                        {

                            myConnect.Status.Status = ConnectionStatus.ConnectionStatusFlag.Aborted;
                            this.DisposeTransportID(myConnect.TransportID);
                            throw new Exception.ConnectionException("Couldn't send Message", e);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(myConnect.SyncObjectMessageSend);
                    }
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return; //so, errr,somethings wrong with message direction?
            }

        }



        //explicit function for logging
        /**
         * @name delegated LogMessages
         */
        //@{

        /// <summary>
        /// Implements delegate to log class
        /// </summary>
        public event EventHandler<LogEventArgs> LogMessage;


        /// <summary>
        /// raises the LogMessage event
        /// </summary>
        /// <param name="level">verbose level</param>
        /// <param name="message">message</param>
        public void FireLogMessage(LogEventArgs.eLevel level, string message)
        {
            if (LogMessage != null)
            {
                LogMessage(this, new LogEventArgs(level, message));
            }
        }
        //@}

        /// <summary>
        /// gets the actual version of core library
        /// </summary>
        public static string Version = "2020-12-18";


        /// <summary>
        /// Sets the status of the connection; if the new status is aborted, the connection is disposed permanently
        /// </summary>
        /// <param name="transportIdentifier"> transport to be disposed permanently</param>
        internal void SetConnectionAborted(int transportIdentifier, ConnectionStatus.ConnectionStatusFlag newstatus)
        {
            if (!TransportParameters.ContainsKey(transportIdentifier))
            {

                throw new Exception.TORVIMEXException("transport identifier unknown");
            }
            Connection myConnect = TransportParameters[transportIdentifier];
            if (myConnect.Status.Status != newstatus)
            {
                myConnect.Status.Status = newstatus;
                if (newstatus == ConnectionStatus.ConnectionStatusFlag.Aborted)
                {
                    DisposeTransportID(transportIdentifier);
                }

            }
        }

        /// <summary>
        /// gets the transport object  of the current connection
        /// </summary>
        /// <param name="transportIdentifier">connection identifier</param>
        /// <returns></returns>
        internal Transport.ITransport GetTransportObject(int transportIdentifier)
        {
            if (!TransportParameters.ContainsKey(transportIdentifier))
            {

                if (DisposedTransportIds.Contains(transportIdentifier))
                {
                    throw new Exception.TORVIMEXException("transport connection was disposed earlier");
                }
                else
                {
                    throw new Exception.TORVIMEXException("transport identifier unknown");
                }
            }

            return TransportParameters[transportIdentifier].Xdopcom;
        }

        /// <summary>
        /// gets whether a checksum is mandatory for the current connection
        /// </summary>
        /// <param name="transportIdentifier">connection identifier</param>
        /// <returns></returns>
        internal bool IsChecksumMandatory(int transportIdentifier)
        {
            if (!TransportParameters.ContainsKey(transportIdentifier))
            {

                if (DisposedTransportIds.Contains(transportIdentifier))
                {
                    throw new Exception.TORVIMEXException("transport connection was disposed earlier");
                }
                else
                {
                    throw new Exception.TORVIMEXException("transport identifier unknown");
                }
            }

            return TransportParameters[transportIdentifier].MyProtocolParameter.ChecksumIsMandatory;
        }



        /// <summary>
        /// finds transport identifier of corresponding transport object used for this connection; thread safe access
        /// </summary>
        /// <param name="transportObject">The underlying transport object, e.g. TORVIMEX.Transport.Serial</param>
        /// <returns></returns>
        public int GetTransportId(Transport.ITransport transportObject)
        {
            lock (TransportParameters)
            {
                foreach (Connection item in TransportParameters.Values)
                {
                    if (item.Xdopcom.Equals(transportObject))
                    {
                        return item.TransportID;
                    }
                }
            }
            return -1;
        }


        /// <summary>
        /// fires event if any Callback was registered earlier
        /// </summary>
        /// <param name="myTransportIdentifier">identifies eventing connection</param>
        /// <param name="serviceIndex">service index</param>
        /// <param name="index">variable index for this service</param>
        /// <param name="newValue"> new value of this variable</param>
        internal void FireEvent(int myTransportIdentifier, int serviceIndex, int index, Level1.TORVIMEXValue newValue)
        {
            try
            {

                if (VariableChanged != null)
                {
                    VariableChanged(this, new Level1.VariableChangedEventArgs(myTransportIdentifier, serviceIndex, index, newValue));
                }
            }
            catch (System.Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// brings a connection (also one aborted by a timeout) back to connected and sends a reset to the device
        /// </summary>
        /// <param name="transportIdentifier"> the identifier of the connection to reset</param>
        internal void ResetConnection(int transportIdentifier)
        {
            ConnectionStatus status = GetConnectionStatus(transportIdentifier);
            if (status != null)
            {
                status.Status = ConnectionStatus.ConnectionStatusFlag.Connected;
            }
            SendAndReceive(transportIdentifier, new Messages.Requests.ResetRequestMessage());
        }

        //@}
    }
}
