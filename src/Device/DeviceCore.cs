/*
 * Base for the device side of the protocol. A subclass supplies description strings, counts and
 * the handling of action, query and update requests; this class runs the request loop. Start
 * builds the description tables, registers a connection with the Core singleton, hooks its status
 * flag and starts a worker thread on DoKommunikation. Stop sets Abort, joins that thread and
 * disposes the connection. The worker dequeues requests from the connection's Receiver, answers
 * each one by its type and sends the reply through Core. The Subscriptions and CountEvents fields
 * are shared between the worker thread and SendEventMessageToClient, which pushes events for
 * subscribed services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Description;
using System.Threading;
using TORVIMEX.Level1;
using TORVIMEX.Core.Messages.Requests;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Core.Messages;
using TORVIMEX.Core.Exception;
using TORVIMEX.Core;
using TORVIMEX.Transport;

namespace TORVIMEX.Device
{
	public abstract class DeviceCore
	{
		/// <summary>
		/// Service indexes the client has subscribed to. The worker thread writes it, and
		/// SendEventMessageToClient reads it without a lock.
		/// </summary>
		List<int> Subscriptions;
		/// <summary>
		/// Keyed by device index, then by service index. It is filled in Start and never cleared.
		/// </summary>
		private Dictionary<int, Dictionary<int, ServiceDescription>> MyServices;
		private Dictionary<int, DeviceDescription> MyDevices;
		/// <summary>
		/// Set by Stop and polled by the worker at least once per 500 ms wait.
		/// </summary>
		private bool Abort;
		private Thread MyTask;
		private ITransport MyTORVIMEXCom;
		private ProtocolOptions MyProtocolParameter;
        private bool MyStopWasIntended;


        public DeviceCore(ITransport xdopcom)
		{
			this.Subscriptions = new List<int>();
			this.MyTORVIMEXCom = xdopcom;
			this.MyServices = new Dictionary<int, Dictionary<int, ServiceDescription>>();
            this.MyDevices = new Dictionary<int, DeviceDescription>();
        }


		public ITransport TransportParameter
		{
			get
			{
				return this.MyTORVIMEXCom;
			}
		}

		public ProtocolOptions ProtocolParameter
		{
			get
			{
				return this.MyProtocolParameter;
			}
		}

		protected abstract string GetServiceDescriptionString(int Serviceindex);

		protected abstract string GetDeviceDescriptionString();

		protected abstract int GetDeviceCount();

		protected abstract int GetServiceCount(int deviceIndex);

		protected abstract string GetRootDescription();

		protected abstract void ProcessActionMessage(int actionindex, int serviceindex, List<Level1Argument> inargs, ref List<Level1Argument> outargs);

		protected abstract void ProcessQueryMessage(int varIndex, int serviceindex, ref string result);

		protected abstract void ProcessUpdateVariableMessage(int varIndex, int serviceindex, TORVIMEXValue newValue);
        /// <summary>
        /// -1 means there is no connection. IsRunning and Stop both depend on this.
        /// </summary>
        int ConId = -1;
        
        /// <summary>
        /// Descriptions are built only for device indexes not yet in MyDevices, so a restart does
        /// not add them twice. Every device gets the same GetDeviceDescriptionString() text. The
        /// inner dictionary is created at si == 0, so a device with zero services gets no
        /// MyServices entry. Example: one device with two services gives MyServices[0] = {0, 1}.
        /// Returns false when Core cannot create a connection.
        /// </summary>
        public virtual bool Start(ProtocolOptions protocolParameter)
		{
			for(int di = 0; di < GetDeviceCount(); di ++)	
			{
				if (!MyDevices.ContainsKey(di))
				{
                    MyDevices.Add(di, (DeviceDescription)DeviceDescription.MakeDescription(GetDeviceDescriptionString()));
					for(int si = 0; si < GetServiceCount(di); si ++)
					{
						if (si == 0)
						{
							MyServices.Add(di, new Dictionary<int, ServiceDescription>());
						}
						MyServices[di].Add(si, (ServiceDescription)ServiceDescription.MakeDescription(GetServiceDescriptionString(si),si));
					}
				}
			}
			this.MyProtocolParameter = protocolParameter;
            this.MyStopWasIntended = false;
            // The options and the intent flag are updated even when a worker thread already
            // exists. In that case no new connection is made.
            if (this.MyTask != null)
					return true;

			ConId = Core.Core.GetInstance.CreateNewConnection(this.MyTORVIMEXCom, protocolParameter, false);
			if (ConId == -1)
				return false;
			
            // The handler is attached before the worker thread starts.
            Core.Core.GetInstance.GetConnectionStatus(ConId).ConnectionStatusFlagChanged += DeviceCore_ConnectionStatusFlagChanged;
		   

            Abort = false;
			this.MyTask = new Thread(DoKommunikation);
            this.MyTask.Start();

			return true;
		}


        /// <summary>
        /// Stop(false) keeps MyStopWasIntended false, so every later abort restarts again. If the
        /// worker thread itself set the status, Stop skips the Join.
        /// </summary>
        private void DeviceCore_ConnectionStatusFlagChanged(object sender, ConnectionStatusFlagChangedEventArgs e)
        {
            if (e.NewStatus == ConnectionStatus.ConnectionStatusFlag.Aborted && !MyStopWasIntended)
            {
                Stop(false);
                Start(MyProtocolParameter);

            }
        }

        public virtual void Dispose()
		{
            Stop(true);
		}

		/// <summary>
		/// The intent flag is recorded first, so the status handler sees it during disposal. The
		/// Join is skipped when the caller is the worker thread, which would otherwise wait on
		/// itself. The connection is disposed even if no thread was running.
		/// </summary>
		public virtual void Stop(bool stopintended)
        {
            MyStopWasIntended = stopintended;
            if (this.MyTask != null)
			{
				Abort = true; 
				if (Thread.CurrentThread != this.MyTask)
				{
					this.MyTask.Join();
				}
				this.MyTask = null;
			}	
			if (ConId != -1)
			{
				Core.Core.GetInstance.DisposeTransportID(ConId);
			}
			ConId = -1;
		}

		public bool IsRunning
		{
			get
			{
				return ConId != -1;
			}
		}

		//wird im Task ausgeführt
		private void DoKommunikation()
		{
			// An exception that escapes the loop, such as one from GetReceiver, ends the worker
			// silently.
			try
			{
				Receiver rec = Core.Core.GetInstance.GetReceiver(ConId);
                        
                while (!Abort)
                {
                  try
                  {
                    lock (rec.SyncObjectMessageReceive)
                    {
                        //Warten bis Data
                        if (rec.CurrentMessageRequests.Count <= 0)
                        {
                            // Monitor.Wait releases the lock for up to 500 ms. The loop ends on a
                            // pulse or when the queue fills, and it checks Abort after each
                            // timeout, so a Join in Stop waits roughly 500 ms at most.
                            while (!Monitor.Wait(rec.SyncObjectMessageReceive, 500) && rec.CurrentMessageRequests.Count <= 0)
                            {
                                if (Abort)
                                    return;
                            }
                        }
                    }
                    Message AntwortMessage = null;
					IMessage MyRequest;
					lock (rec.SyncObjectMessageReceive)
					{
						// The queue is checked again after the lock is retaken, because a pulse
						// does not guarantee a request. continue returns to the wait.
						if (rec.CurrentMessageRequests.Count <= 0) continue;
						MyRequest = rec.CurrentMessageRequests.Dequeue();
					}
					if(MyRequest is ServiceDescriptionRequestMessage)
					{
						AntwortMessage = new ServiceDescriptionResponseMessage((Encoding.UTF8.GetBytes(GetServiceDescriptionString(((ServiceDescriptionRequestMessage)MyRequest).ServiceIndex))), ((ServiceDescriptionRequestMessage)MyRequest).ServiceIndex);
					}
					else if(MyRequest is DeviceDescriptionRequestMessage)
					{
						AntwortMessage = new DeviceDescriptionResponseMessage((Encoding.UTF8.GetBytes(GetDeviceDescriptionString())));
					}
					else if(MyRequest is RootDescriptionRequestMessage)
					{
						AntwortMessage = new RootDescriptionResponseMessage((Encoding.UTF8.GetBytes(GetRootDescription())));
					}
					else if(MyRequest is SubscribeRequestMessage)
					{
						// The service index is stored once. Its event counter is reset to 0, so
						// the next event is sent with index 0.
						bool found = false;
						foreach(int si in this.Subscriptions)
						{
							if (si == ((SubscribeRequestMessage)MyRequest).ServiceIndex)
							{
								found = true;	
							}
						}
						if (!found)
						{
							this.Subscriptions.Add(((SubscribeRequestMessage)MyRequest).ServiceIndex);
						}
						AntwortMessage = new SubscribeResponseMessage(((SubscribeRequestMessage)MyRequest).ServiceIndex);

                        string key = ((SubscribeRequestMessage)MyRequest).ServiceIndex.ToString();
                        lock (CountEvents)
                        {
                            if (CountEvents.ContainsKey(key))
                                CountEvents.Remove(key);
                            CountEvents.Add(key, 0);
                        }
						
					}
                    else if (MyRequest is UnsubscribeRequestMessage)
                    {
                        // List.Remove drops the first matching entry. The counter entry is removed
                        // too, and SendEventMessageToClient recreates it at 0.
                        bool found = false;
                        foreach (int si in this.Subscriptions)
                        {
                            if (si == ((UnsubscribeRequestMessage)MyRequest).ServiceIndex)
                            {
                                found = true;
                            }
                        }
                        if (found)
                        {
                            this.Subscriptions.Remove(((UnsubscribeRequestMessage)MyRequest).ServiceIndex);
                        }
                        AntwortMessage = new UnsubscribeResponseMessage(((UnsubscribeRequestMessage)MyRequest).ServiceIndex);

                        string key = ((UnsubscribeRequestMessage)MyRequest).ServiceIndex.ToString();
                        lock (CountEvents)
                        {
                            if (CountEvents.ContainsKey(key))
                                CountEvents.Remove(key);
                        }

                    }
                    else if (MyRequest is GetSubscriptionRequestMessage)
                    {
                        // Always reads device 0's services. Every variable gets the same flag,
                        // which is whether the whole service is subscribed. An unknown
                        // serviceIndex throws KeyNotFoundException; the inner catch logs it and no
                        // reply is sent.
                        int serviceIndex = ((GetSubscriptionRequestMessage)MyRequest).ServiceIndex;
                        Dictionary<int, bool> variables = new Dictionary<int, bool>();
                        foreach (Variable variable in MyServices[0][serviceIndex].variableList)
                        {
                            variables.Add(variable.VariableIndex, this.Subscriptions.Contains(serviceIndex));
                        }
                        AntwortMessage = new GetSubscriptionResponseMessage(serviceIndex, variables);
                    }
                    else if (MyRequest is ResetRequestMessage)
                    {
                        // Only subscriptions are cleared. CountEvents keeps its counters.
                        Subscriptions.Clear();
                        AntwortMessage = new ResetResponseMessage();
                    } 
					else if(MyRequest is ActionRequestMessage)
					{
						// A TORVIMEXDeviceException becomes an ErrorResponseMessage carrying the
						// code, the description, 'A' and the action index. continue then skips the
						// normal reply. Other exceptions reach the inner catch and are only
						// logged.
						List<Level1Argument> outargs = new List<Level1Argument>();
						try
						{
							ProcessActionMessage(((ActionRequestMessage)MyRequest).ActionIndex, ((ActionRequestMessage)MyRequest).ServiceIndex, ((ActionRequestMessage)MyRequest).InArgs, ref outargs);
						}
						catch(TORVIMEXDeviceException e)
						{
							Core.Core.GetInstance.SendTORVIMEXMessageFromDeviceToClient(ConId,new ErrorResponseMessage(((ActionRequestMessage)MyRequest).ServiceIndex,((int)e.ErrorCode.Code).ToString(), e.ErrorCode.Description, 'A', ((ActionRequestMessage)MyRequest).ActionIndex));
							continue;
						}
						AntwortMessage = new ActionResponseMessage(((ActionRequestMessage)MyRequest).ServiceIndex, ((ActionRequestMessage)MyRequest).ActionIndex, outargs);
					}
					else if(MyRequest is UpdateRequestMessage)
					{
						// Same error path as actions, but marked 'U' and using the variable index.
						try
						{
							ProcessUpdateVariableMessage(((UpdateRequestMessage)MyRequest).VariableIndex, ((UpdateRequestMessage)MyRequest).ServiceIndex, ((UpdateRequestMessage)MyRequest).VariableWert);
						}
						catch(TORVIMEXDeviceException e)
						{
							Core.Core.GetInstance.SendTORVIMEXMessageFromDeviceToClient(ConId, new ErrorResponseMessage(((UpdateRequestMessage)MyRequest).ServiceIndex, e.ErrorCode.Code.ToString(), e.ErrorCode.Description, 'U', ((UpdateRequestMessage)MyRequest).VariableIndex) );
							continue;
						}
						AntwortMessage = new UpdateResponseMessage(((UpdateRequestMessage)MyRequest).ServiceIndex, ((UpdateRequestMessage)MyRequest).VariableIndex);
					}
					else if(MyRequest is QueryRequestMessage)
					{
						// The subclass fills result. It is sent as UTF-8 bytes inside a
						// TORVIMEXValue, and an error uses 'Q'.
						string result = string.Empty;
						try
						{	
							ProcessQueryMessage(((QueryRequestMessage)MyRequest).VariableIndex, ((QueryRequestMessage)MyRequest).ServiceIndex, ref result);
						}
						catch(TORVIMEXDeviceException e)
						{
							Core.Core.GetInstance.SendTORVIMEXMessageFromDeviceToClient(ConId, new ErrorResponseMessage(((QueryRequestMessage)MyRequest).ServiceIndex, e.ErrorCode.Code.ToString(), e.ErrorCode.Description, 'Q', ((QueryRequestMessage)MyRequest).VariableIndex));
							continue;
						}
						AntwortMessage = new QueryResponseMessage(((QueryRequestMessage)MyRequest).VariableIndex, new TORVIMEXValue((Encoding.UTF8.GetBytes(result))), ((QueryRequestMessage)MyRequest).ServiceIndex);
					}
					else
					{
						// A request of any other type is answered with an InvalidMessageMessage
						// instead of being dropped.
						AntwortMessage = InvalidMessageMessage.makeMessage( Encoding.UTF8.GetBytes("Error in Request"), "Request not known");
					}

					// Every reply except device errors, which were sent above, goes out here.
					Core.Core.GetInstance.SendTORVIMEXMessageFromDeviceToClient(ConId, AntwortMessage);
                  }
                  catch (Exception e)
                  {
                    // a request that fails is logged, and the device goes on with the next one
                    Core.Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "device request failed: " + e.Message);
                  }
				}
			}
			catch(Exception)
			{
                    
					
			}
		}


        /// <summary>
        /// Event counter per service, keyed by the service index as text. SendEventMessageToClient
        /// cycles it through 1 to 9 after the first event.
        /// </summary>
        Dictionary<string, int> CountEvents = new Dictionary<string, int>();
		/// <summary>
		/// Does nothing unless force is set or the service is subscribed. reseteventIndex sends
		/// with 0 but leaves the stored counter unchanged until the end. The event is sent only
		/// when a status exists and is neither Aborted nor Disconnected, and send errors are
		/// swallowed.
		/// </summary>
		public void SendEventMessageToClient(int serviceIndex, int deviceindex, List<UpdatedVariable> updatedVariables, bool force, bool reseteventIndex)
		{
            var key = serviceIndex.ToString();
            if (!force && !this.Subscriptions.Contains(serviceIndex))
				return;
            int countEvents;
            lock (CountEvents)
            {
                if (!CountEvents.ContainsKey(key))
                    CountEvents.Add(key, 0);
                countEvents = CountEvents[key];
            }

            if (reseteventIndex)
                countEvents = 0;

			ConnectionStatus status = Core.Core.GetInstance.GetConnectionStatus(ConId);
			if(status != null && status.Status != ConnectionStatus.ConnectionStatusFlag.Aborted && status.Status != ConnectionStatus.ConnectionStatusFlag.Disconnected)	
			{
				EventMessage evMessage = new EventMessage(updatedVariables, serviceIndex, countEvents);
				try
				{
					Core.Core.GetInstance.SendTORVIMEXMessageFromDeviceToClient(ConId, evMessage);
				}
				catch(Exception)
				{
					
				}
			}
			
            // The counter advances even when nothing was sent. Trace: 0 stores 1, then on to 9,
            // where 10 % 10 = 0 becomes 1. The sequence sent is therefore 0, 1, …, 9, 1, 2, and 0
            // appears only after a reset.
            countEvents++;
            countEvents %= 10;
			if(countEvents == 0)
				countEvents = 1;

            lock (CountEvents)
            {
                CountEvents.Remove(key);
                CountEvents.Add(key, countEvents);
            }
		}
	}
}
