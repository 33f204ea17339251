/*
 * Holds the state of one transport link: protocol options, direction, the transport and receiver,
 * an event queue and the variable-change subscriptions. Construction requires a ConnectionStatus
 * and hooks the transport's TransportClosed event. That handler marks the connection aborted
 * through the Core singleton, but only while Core still maps the transport to an id. Adding a
 * callback stores its subscription once and then, on a separate task, replays the last known value
 * of that variable from CurrentEventedVariableValues. The file also defines ConnectionStatus,
 * which raises events when its timestamps or status flag change, and the event-argument classes
 * those events and logging use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Threading.Tasks;
using TORVIMEX.Core.Messages;
using TORVIMEX.Core.Messages.Requests;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Level1;
using TORVIMEX.Core.Exception;
using TORVIMEX.Transport;

namespace TORVIMEX.Core
{
    public class Connection
    {

        /// <summary>
        /// Last known value per service index, then per variable index. FireSingleInitialEvent
        /// reads it while holding a lock on this dictionary.
        /// </summary>
        internal Dictionary<int, Dictionary<int, TORVIMEXValue>> CurrentEventedVariableValues = new Dictionary<int, Dictionary<int, TORVIMEXValue>>();

        internal ProtocolOptions MyProtocolParameter;

        internal bool DirectionFromClientToDevice;

        internal object SyncObjectMessageSend;

        internal int TransportID;

        internal Queue EventMessages;

        internal List<Subscription> Subscriptions;

        internal TORVIMEX.Transport.ITransport Xdopcom;

        internal Receiver Receive;

        internal bool ChecksumIsMandatory = true;


        ConnectionStatus MyStatus;
        internal ConnectionStatus Status
        {
            get { return MyStatus; }
        }


        /// <summary>
        /// protocolParameter and the direction are stored before the null check on status, which
        /// throws InvalidArgumentException. xdopcom must be non-null, since its TransportClosed
        /// event is subscribed at the end.
        /// </summary>
        public Connection(int transportIdentifier, ITransport xdopcom, Receiver receive,ConnectionStatus status, ProtocolOptions protocolParameter, bool fromClientToDevice)
        {
            this.MyProtocolParameter = protocolParameter;
            this.DirectionFromClientToDevice = fromClientToDevice;
            if (status == null)
            {
                throw new TORVIMEX.Core.Exception.InvalidArgumentException("In order to create a new connection, a connection status object must be present");
            }
            MyStatus = status;
            TransportID = transportIdentifier;
            SyncObjectMessageSend = new object();
            EventMessages = new Queue();
            Subscriptions = new List<Subscription>();
            Xdopcom = xdopcom ;
            Receive = receive;
            Xdopcom.TransportClosed += new EventHandler(Xdopcom_TransportClosed);
        }

        /// <summary>
        /// Any exception from Core during the abort is swallowed, so this handler never throws back
        /// into the transport that raised the event.
        /// </summary>
        void Xdopcom_TransportClosed(object sender, EventArgs e)
        {
            try
            {
                if (Core.GetInstance.GetTransportId(Xdopcom) != -1)  // only if we are still open, should we abort because the transport was closed
                {
                    Core.GetInstance.SetConnectionAborted(TransportID,ConnectionStatus.ConnectionStatusFlag.Aborted);  // we have been closed from the transport layer (the device closed the COM or hung up)
                }
            }
            catch (System.Exception)
            {
            
            }
        }

        bool disposed;
        public bool Disposed
        {
            get { return disposed; }
            set { disposed = value; }
        }

        /// <summary>
        /// The callback is cast to EventHandler&lt;VariableChangedEventArgs&gt;, and any other type
        /// throws before the list is touched. Duplicates are detected through Subscription equality
        /// in Contains. The initial replay task starts even when the subscription already existed.
        /// It is not awaited, so the callback may run after this method returns.
        /// </summary>
        public void AddEventCallback(int serviceIndex, int variableIndex, object callback)
        {
            Subscription subsToCheck = new Subscription(TransportID, (EventHandler<VariableChangedEventArgs>)callback, serviceIndex, variableIndex);
            
            lock (Subscriptions)
            {
                if (!Subscriptions.Contains(subsToCheck))  // only of this subscription does not exist, should we add it
                {
                    Subscriptions.Add(subsToCheck);
                }
            }
            System.Threading.Tasks.Task tsk = new Task(FireSingleInitialEvent, subsToCheck);
            tsk.Start();
        }

        /// <summary>
        /// Uses the same Subscription equality as AddEventCallback. A callback that was never added
        /// is ignored.
        /// </summary>
        public void RemoveEventCallback(int serviceIndex, int variableIndex, object callback)
        {
            Subscription subsToCheck = new Subscription(TransportID, (EventHandler<VariableChangedEventArgs>)callback, serviceIndex, variableIndex);

            lock (Subscriptions)
            {
                if (Subscriptions.Contains(subsToCheck))  // only if this subscription exists, should we try to remove it
                {
                    Subscriptions.Remove(subsToCheck);
                }
            }
        }

        /// <summary>
        /// Calls the callback only when a value is stored for both the service and variable index.
        /// The call happens while the lock on CurrentEventedVariableValues is held, so the callback
        /// runs under that lock. Only TargetInvocationException is caught; any other exception ends
        /// the task.
        /// </summary>
        internal void FireSingleInitialEvent(object so)
        {
            Subscription s = (Subscription)so;
            try
            {
                lock (CurrentEventedVariableValues)
                {
                    if (CurrentEventedVariableValues.ContainsKey(s.ServiceIndex))
                    {
                        if (CurrentEventedVariableValues[s.ServiceIndex].ContainsKey(s.VariableIndex))
                        {
                            s.CallbackPointer(this, new VariableChangedEventArgs(TransportID, s.ServiceIndex, s.VariableIndex,  CurrentEventedVariableValues[s.ServiceIndex][s.VariableIndex]));
                        }
                    }
                }
            }
            catch (System.Reflection.TargetInvocationException)
            { }
        }

    }


    /// <summary>
    /// Raised by the ConnectionStatus.Status setter with the flag just set.
    /// </summary>
    public class ConnectionStatusFlagChangedEventArgs : EventArgs
    {
        public ConnectionStatus.ConnectionStatusFlag NewStatus;
        public ConnectionStatusFlagChangedEventArgs(ConnectionStatus.ConnectionStatusFlag newStatus)
        {
            this.NewStatus = newStatus;
        }
    }

    /// <summary>
    /// Used for both the sent and the received timestamp events of ConnectionStatus.
    /// </summary>
    public class LastMessageSendChangedEventArgs : EventArgs
    {
        private ConnectionStatus connectionStatus;
        private DateTime lastSend;

        public ConnectionStatus ConnectionStatus
        {
            get { return connectionStatus; }
            set { connectionStatus = value; }
        }

        public DateTime LastSend
        {
            get { return lastSend; }
            set { lastSend = value; }
        }

        public LastMessageSendChangedEventArgs(ConnectionStatus connectionStatus, DateTime lastSend)
        {
            this.ConnectionStatus = connectionStatus;
            this.LastSend = lastSend;
        }
    }

    /// <summary>
    /// The constructor sets the flag directly, so no ConnectionStatusFlagChanged event is raised
    /// for the initial status.
    /// </summary>
    public class ConnectionStatus
    {


        /// <summary>
        /// Gibt an ob es bereits zu einer Fehlfunktion (Timeout o.ä. gekommen ist
        /// </summary>
        internal bool SendAndReceiveWasAbortedBefore;

        /// <summary>
        /// Gibt an ob nach dem Verbindungsaufbau oder nach einem Abbruch schon einmal die Grundzustände hergestellt worden sind 
        /// </summary>
        internal bool InitialConnectionResetDone;

        int MyTransportID;

        DateTime MyLastMessageSent;

        DateTime MyLastMessageReceived;

        ConnectionStatusFlag MyStatus;

        public event EventHandler<LastMessageSendChangedEventArgs> LastMessageSentChanged;
        /// <summary>
        /// Every assignment raises LastMessageSentChanged, even when the value is unchanged.
        /// Handlers run synchronously on the setting thread.
        /// </summary>
        public DateTime LastMessageSent
        {
            get { return MyLastMessageSent; }
            set
            {
                MyLastMessageSent = value;
                if (LastMessageSentChanged != null)
                {
                    LastMessageSentChanged(this, new LastMessageSendChangedEventArgs(this, value));
                }
            }
        }

        public event EventHandler<LastMessageSendChangedEventArgs> LastMessageReceivedChanged;
        public DateTime LastMessageReceived
        {
            get { return MyLastMessageReceived; }
            set
            {
                MyLastMessageReceived = value;
                if (LastMessageReceivedChanged != null)
                {
                    LastMessageReceivedChanged(this, new LastMessageSendChangedEventArgs(this, value));
                }
            }
        }
        /// <summary>
        /// The setter raises ConnectionStatusFlagChanged only when the value differs, and handlers
        /// run synchronously on the setting thread. DeviceCore, for example, restarts its
        /// connection from inside this call when the flag becomes Aborted.
        /// </summary>
        public ConnectionStatusFlag Status
        {
            get { return MyStatus; }
            set
            {
                if (MyStatus != value)
                {
                    MyStatus = value;
                    if (this.ConnectionStatusFlagChanged != null)
                    {
                        this.ConnectionStatusFlagChanged(this, new ConnectionStatusFlagChangedEventArgs(MyStatus));
                    }
                }
            }
        }
        public event EventHandler<ConnectionStatusFlagChangedEventArgs> ConnectionStatusFlagChanged;
        public int TransportID
        {
            get { return MyTransportID; }
        }
        public ConnectionStatus(ConnectionStatusFlag statusFlag, int transportId)
        {
            this.MyTransportID = transportId;
            this.MyStatus = statusFlag;
        }
        public enum ConnectionStatusFlag
        {
            Disconnected,
            Connected,
            Aborted
        }
    }

    public class LogEventArgs : EventArgs
    {
        public eLevel Level;
        public string Message;
        public enum eLevel
        {
            Life = 0,
            Long = 1,
            Short = 2
        }
        public LogEventArgs(eLevel level, string message)
        {
            this.Level = level;
            this.Message = message;
        }

    }
}
