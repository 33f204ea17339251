/*
 * Runs a background task that reads bytes from a transport, cuts them into frames ending in the
 * two bytes "*Z", and dispatches each frame. On the client side, responses go to a waiting sender
 * through CurrentMessageResponse and a pulse on SyncObjectMessageReceive, while events and invalid
 * messages go to Core. On the server side, requests are queued in CurrentMessageRequests, and
 * rejected or error responses are published through CurrentMessageResponse. Start must be called
 * once after construction, and it blocks until the task signals that it is running. Abort sets a
 * flag the loop checks between reads, and Join waits for the task to finish.
 */
using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Helper;
using TORVIMEX.Core.Messages;
using TORVIMEX.Core.Messages.Requests;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Transport;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TORVIMEX.Core
{
  public class Receiver : Subject, IDisposable
  {
    /// <summary>
    /// Selects response handling (client) or request handling (server) for each frame, and labels
    /// traffic notifications as read or send.
    /// </summary>
    private bool MyClientSide;
    /// <summary>
    /// Set by Abort and on failure. The loop checks it before scanning and before each receive, so
    /// it stops only between frames or after Receive returns.
    /// </summary>
    private bool AbortThread;
    private ITransport MyTransport;
    /// <summary>
    /// When true, complete frames are still cut from the buffer but are dropped without parsing or
    /// updating LastMessageReceived.
    /// </summary>
    internal bool IgnoreResponse;
    /// <summary>
    /// Created unstarted in the constructor and set to null when the loop fails, which makes Start
    /// return false and Join return at once.
    /// </summary>
    private Task T_Receive;
    internal object SyncObjectMessageReceive;

    internal object SyncObjectMessageCallback;
    /// <summary>
    /// Holds only the latest response; each new one overwrites it under SyncObjectMessageReceive.
    /// </summary>
    internal IMessage CurrentMessageResponse;
    internal Queue<IMessage> CurrentMessageRequests = new Queue<IMessage>();//only server side
    private int TransportIdentifier;

    /// <summary>
    /// The task is only created here; nothing reads from the transport until Start runs it.
    /// </summary>
    public Receiver(ITransport com, int transportIdentifier, bool ClientSide)
    {
      MyClientSide = ClientSide;
      MyTransport = com;
      T_Receive = new Task(ReadThread);
      SyncObjectMessageReceive = new Object();
      SyncObjectMessageCallback = new Object();
      TransportIdentifier = transportIdentifier;
    }

    private void ReadThread()
    {
      try
      {
        // Fails early when Core has no status for this transport id, and the catch below then
        // marks the connection aborted.
        var ConnStatus = Core.GetInstance.GetConnectionStatus(TransportIdentifier);
        if (ConnStatus == null)
        {
          throw new InvalidArgumentException("Couldn't get connection status, id " + TransportIdentifier);
        }
        var ListOfBytes = new List<Byte>();
        // Wakes Start, which waits on this object. Start holds the lock while it starts the task,
        // so this pulse can only run once Start has released the lock inside Monitor.Wait.
        lock (this)
        {
          Monitor.Pulse(this);
        }
        while (true)
        {
          if (AbortThread)
          {
            return;
          }

          byte[] recA = null;

          // Finds the first '*' that is followed by 'Z'. The frame runs from the first '*' in the
          // buffer through that 'Z', and everything up to it is removed. For "xx*AB*Z*C", the
          // frame is "*AB*Z", the leading "xx" is discarded and "*C" stays buffered.
          for (int i = ListOfBytes.IndexOf((byte)'*'); i >= 0; i = ListOfBytes.IndexOf((byte)'*', i + 1))
          {
            // A '*' at the very end may be completed by the next read, so it is left in the
            // buffer.
            if (i == ListOfBytes.Count - 1)
              break;
            if (ListOfBytes[i + 1] == 'Z')
            {
              int j = ListOfBytes.IndexOf((byte)'*');
              recA = ListOfBytes.GetRange(j, i - j + 2).ToArray();
              ListOfBytes.RemoveRange(0, i + 2);
              break;
            }
          }

          if (recA == null)
          {
            if (AbortThread) { return; }
            // A closed transport is checked again at once, so the loop spins until the transport
            // reopens or Abort is called.
            if (!MyTransport.IsOpen()) { continue; }

            byte[] bytes = MyTransport.Receive();
            if (bytes.Length == 0)
            {
              continue;
            }
            if (bytes.Length > 0)
            {
              ListOfBytes.AddRange(bytes);
              // Every received chunk is reported to observers before framing, tagged "traffic",
              // the transport id, and "read" on the client side or "send" on the server side.
              this.Notify(new string[] { "traffic", this.TransportIdentifier + "", this.MyClientSide ? "read" : "send" }, bytes, this.TransportIdentifier);
              continue;
            }
          }
          // recA is non-null here, because every path without a complete frame continues.
          if (!IgnoreResponse)
          {
            ConnStatus.LastMessageReceived = DateTime.Now;

            if (MyClientSide)
            {
              // False means parsing was cancelled or the receiver is aborting, so the task ends.
              // Other parse errors were already turned into invalid messages, and reading goes on.
              if (!DoResponseMessage(recA, TransportIdentifier))
              {
                return;
              }
            }
            else
            {
              if (!DoRequestMessage(recA, TransportIdentifier))
              {
                break;
              }
            }
          }
        }
      }
      catch (TaskCanceledException)
      {
        //only canceled 
      }
      catch (TORVIMEX.Core.Exception.ConnectionException ex)
      {
        // On a connection failure: logs, marks the connection aborted while ignoring errors from
        // that call, then clears T_Receive and sets the abort flag so this receiver cannot be
        // started again.
        Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Long, "read failed with connection exception: " + ex.Message);
        try { Core.GetInstance.SetConnectionAborted(TransportIdentifier, ConnectionStatus.ConnectionStatusFlag.Aborted); }
        catch (System.Exception) { }
        T_Receive = null;
        AbortThread = true;
      }
      catch (System.Exception ex)
      {
        // Any other failure is handled in the same way, so the task never ends with an unobserved
        // exception.
        Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Long, "read failed with exception: " + ex.Message);
        T_Receive = null;
        AbortThread = true;
        try { Core.GetInstance.SetConnectionAborted(TransportIdentifier, ConnectionStatus.ConnectionStatusFlag.Aborted); }
        catch (System.Exception) { }
      }
    }

    private bool DoResponseMessage(Byte[] message, int transportIdentifier)
    {

      IMessage messageObject = null;
      try
      {
        // On a parse failure, a cancellation or a pending abort returns false to stop the loop;
        // otherwise the raw bytes are wrapped as an InvalidMessageMessage and logged.
        messageObject = MessageFactory.createResponseMessage(message, transportIdentifier);
      }
      catch (System.Exception e)
      {
        if (e is TaskCanceledException)
        {
          return false;
        }
        else if (AbortThread)
        {
          return false;
        }
        else
        {
          messageObject = InvalidMessageMessage.makeMessage(message, "Failure: " + e.Message);
          Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Long,
               "Invalid Message received: " + e.Message + ", org: " + Encoding.UTF8.GetString(message));
        }
      }
      // Events and invalid messages go to Core and never reach the waiting sender; only the
      // remaining message types replace CurrentMessageResponse.
      if (messageObject is EventMessage)
      {//bei EventID
        Core.GetInstance.AddEvent(this.TransportIdentifier, (EventMessage)messageObject);
      }
      else if (messageObject is InvalidMessageMessage)
      {
        Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Long,
            "Invalid Message parsed: " + Encoding.UTF8.GetString(message));
        Core.GetInstance.AddInvalidMessage((InvalidMessageMessage)messageObject);
      }
      else
      {
        //regulär
        lock (this.SyncObjectMessageReceive)
        {
          // Stored under the lock before PulseAll, so a thread woken on SyncObjectMessageReceive
          // sees the new value.
          this.CurrentMessageResponse = messageObject;
          Monitor.PulseAll(this.SyncObjectMessageReceive);//damit wird Client.SendMessage fortgesetzt
        }
      }
      return true;
    }


    /// <summary>
    /// Server-side counterpart. A TaskCanceledException propagates to the ReadThread catch, which
    /// ends the task quietly; other parse errors become invalid messages unless the receiver is
    /// aborting.
    /// </summary>
    private bool DoRequestMessage(Byte[] message, int transportID)
    {
      IMessage messageObject = null;
      try
      {
        messageObject = MessageFactory.createRequestMessage(message, transportID);
      }
      catch (TaskCanceledException)
      {
        throw;
      }
      catch (System.Exception e)
      {
        if (AbortThread)
        {
          return false;
        }
        messageObject = InvalidMessageMessage.makeMessage(message, "Failure: " + e.Message);
      }
      // A rejected response is published to waiters and also forwarded through Core, both while
      // holding the lock.
      if (messageObject is RejectedResponseMessage)
      {
        lock (this.SyncObjectMessageReceive)
        {
          this.CurrentMessageResponse = messageObject;
          Monitor.PulseAll(this.SyncObjectMessageReceive);
          Core.GetInstance.SendTORVIMEXMessageFromDeviceToClient(transportID, this.CurrentMessageResponse);
        }
      }
      else if (messageObject is ErrorResponseMessage)
      {
        lock (this.SyncObjectMessageReceive)
        {
          this.CurrentMessageResponse = messageObject;
          Monitor.PulseAll(this.SyncObjectMessageReceive);
        }

      }
      else if (messageObject is InvalidMessageMessage)
      {
        Core.GetInstance.AddInvalidMessage((InvalidMessageMessage)messageObject);
      }
      else
      {
        // Ordinary requests are queued rather than overwritten, so several can wait for
        // processing; waiters are woken the same way as for responses.
        lock (this.SyncObjectMessageReceive)
        {
          this.CurrentMessageRequests.Enqueue(messageObject);
          Monitor.PulseAll(this.SyncObjectMessageReceive);
        }
      }
      return true;
    }


    /// <summary>
    /// Only sets the flag. A loop blocked in MyTransport.Receive stops once that call returns.
    /// </summary>
    public void Abort()
    {
      AbortThread = true;
    }


    /// <summary>
    /// Polls in 100 ms steps until the task completes. Zero means no limit; otherwise it gives up
    /// once the elapsed time exceeds milliseconds, so it can run over by up to one step.
    /// </summary>
    public void Join(int milliseconds)
    {
      DateTime lastTime = DateTime.Now;
      Task task = T_Receive;
      if (task != null)
      {
        while (!task.IsCompleted)
        {
          Task.WaitAll(new Task[] { task }, 100);
          if (milliseconds != 0
              && (DateTime.Now.Subtract(lastTime).TotalMilliseconds > milliseconds))
          {
            break;
          }
        }
      }
    }


    /// <summary>
    /// Returns false when an earlier failure cleared the task or when the task does not signal
    /// within 10 000 ms. Calling it again on a started receiver makes Task.Start throw, because a
    /// task can be started only once.
    /// </summary>
    public bool Start()
    {
      Task task = T_Receive;
      if (task != null)
      {
        AbortThread = false;
        lock (this)
        {
          task.Start();
          if (false == Monitor.Wait(this, 10000))
          {
            Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "Receiver cannot be started? state: " + task.Status + ", iscompleted: " +  task.IsCompleted + ", isfaulted: " + task.IsFaulted + ", iscanceled: " + task.IsCanceled);
            return false;
          }
        }
      }
      else
      {
        Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "Receiver already running?");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Disposes the task whatever the value of disposing. Errors, such as disposing a task that has
    /// not completed, are swallowed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (T_Receive != null)
      {
        try
        {
          T_Receive.Dispose();
        }
        catch (System.Exception) { }
      }
    }

    /// <summary>
    /// After Dispose(true) the task is disposed again and then cleared, so a later Start returns
    /// false.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
      if (T_Receive != null)
      {
        try
        {
          T_Receive.Dispose();
          T_Receive = null;
        }
        catch (System.Exception) { }
      }
    }
  }
}
