/*
 * Drains a connection's queue of event messages on a background task, stores each updated variable
 * value in the connection's per-service value cache, and then raises the core's global event and
 * every matching subscription callback. Start creates and starts a task that runs
 * EventThreadMethod. Abort only sets a flag, which the loop checks while waiting, between messages
 * and before each variable's notifications, so Join is needed to actually wait for the stop. The
 * queue, the value cache and the subscription list all belong to the Connection, and each is
 * locked on itself whenever it is touched here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TORVIMEX.Core.Helper
{
    /// <summary>
    /// This class represents a event thread. It manages updated variable value which is received by a new EventMessage
    /// </summary>
    public class EventThread : IDisposable
    {
        /// <summary>
        /// Set by Abort and cleared by Start. The loop polls it, so a stop takes effect only after
        /// the current callback returns or the current 500 ms wait ends.
        /// </summary>
        private bool AbortRequested = false;
        internal int myTransportIdentifier;
        /// <summary>
        /// The same queue object as the connection's EventMessages, not a copy. It is also the
        /// monitor this class locks and waits on.
        /// </summary>
        private Queue myEvents;

        private Connection transportParameter;
        private Task t;
        /// <summary>
        /// Initializes a new instance of the EventThread-class with the given unique transport ID and Connection object.
        /// </summary>
        /// <param name="transportId">Unique transport ID</param>
        /// <param name="transportparams">Connection with zero or more subscriptions</param>
        public EventThread(int transportId, Connection transportparams)
        {
            myTransportIdentifier = transportId;
            transportParameter = transportparams;
            myEvents = transportParameter.EventMessages;
        }

        /// <summary>
        /// The event thread method
        /// </summary>
        public void EventThreadMethod()
        {
            try
            {
                Messages.EventMessage em = null;
                Messages.Message msg = null;
                List<Subscription> tmpsendErrorSubscriptions = new List<Subscription>();
                List<Subscription> subscriptionsCopy = new List<Subscription>();

                while (true)
                {
                    if (AbortRequested)
                    {
                        return;
                    }

                    //get first message
                    lock (myEvents)
                    {
                        if (myEvents.Count == 0)
                        {
                            while (true)
                            {
                                if (AbortRequested)
                                {
                                    return;
                                }
                                // Wait releases the lock and returns true only if the monitor is
                                // pulsed within 500 ms. On a timeout the loop goes round to check
                                // AbortRequested again, and a pulse that finds the queue empty
                                // simply waits again.
                                if (System.Threading.Monitor.Wait(myEvents, 500))
                                {
                                    if (myEvents.Count != 0)
                                    {

                                        msg = (Messages.Message)myEvents.Dequeue();
                                        break;

                                    }
                                }
                                else
                                {
                                    continue;
                                }

                            }
                        }
                        else
                        {
                            msg = (Messages.Message)myEvents.Dequeue();
                        }
                    }

                    // Every queued item is expected to be an EventMessage. Any other type makes
                    // this cast throw, and the outer catch then logs the error and ends the task.
                    em = (Messages.EventMessage)msg;

                    // First pass: every new value is stored in the cache before any notification,
                    // so a callback that reads CurrentEventedVariableValues sees all values of
                    // this message. The old entry is removed and the new one added because
                    // Dictionary.Add throws on a duplicate key. A service seen for the first time
                    // gets a new inner dictionary.
                    foreach (Messages.UpdatedVariable variable in em.UpdatedVariables)
                    {
                        lock (transportParameter.CurrentEventedVariableValues)
                        {
                            if (transportParameter.CurrentEventedVariableValues.ContainsKey(em.ServiceIndex))
                            {
                                if (transportParameter.CurrentEventedVariableValues[em.ServiceIndex].ContainsKey(variable.NewValue.Index))
                                {
                                    transportParameter.CurrentEventedVariableValues[em.ServiceIndex].Remove(variable.NewValue.Index);
                                }
                            }
                            else
                            {
                                transportParameter.CurrentEventedVariableValues.Add(em.ServiceIndex, new Dictionary<int, Level1.TORVIMEXValue>());
                            }
                            transportParameter.CurrentEventedVariableValues[em.ServiceIndex].Add(variable.NewValue.Index, variable.NewValue.Value);
                        }
                    }



                    foreach (Messages.UpdatedVariable variable in em.UpdatedVariables)
                    {

                        if (AbortRequested)
                        {
                            return;
                        }

                        //fire event for all
                        try
                        {
                            // Errors from the global event are ignored so that one failing handler
                            // does not stop the subscription callbacks. Only TaskCanceledException
                            // ends the loop here.
                            Core.GetInstance.FireEvent(myTransportIdentifier, em.ServiceIndex, variable.NewValue.Index, variable.NewValue.Value);
                        }
                        catch (System.Exception ex)
                        {
                            if (ex is TaskCanceledException)
                            {
                                return;
                            }
                        }
                        //copy subscriptions
                        subscriptionsCopy.Clear();
                        // The subscriptions are copied under the lock so that callbacks run
                        // without holding it and can change the list without breaking this
                        // enumeration.
                        lock (transportParameter.Subscriptions)
                        {
                            foreach (Subscription s in transportParameter.Subscriptions)
                            {
                                subscriptionsCopy.Add(s);
                            }
                        }

                        foreach (Subscription sub in subscriptionsCopy)
                        {
                            //only subscriptions of the updated variable
                            if (sub.ServiceIndex == em.ServiceIndex && sub.VariableIndex == variable.NewValue.Index)
                            {
                                //fire event for subscription
                                try
                                {
                                    sub.CallbackPointer(this, new Level1.VariableChangedEventArgs(myTransportIdentifier, sub.ServiceIndex, variable.NewValue.Index, variable.NewValue.Value));
                                }
                                catch (System.Exception)
                                {
                                    // A subscription whose callback throws is removed from the
                                    // connection once this variable's callbacks are done, so it
                                    // gets no further updates.
                                    tmpsendErrorSubscriptions.Add(sub);
                                }
                            }
                        }

                        if (tmpsendErrorSubscriptions.Count > 0)
                        {
                            foreach (Subscription subs in tmpsendErrorSubscriptions)
                            {
                                lock (transportParameter.Subscriptions)
                                {
                                    transportParameter.Subscriptions.Remove(subs);
                                }
                            }
                            tmpsendErrorSubscriptions.Clear();
                        }
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                //ok
            }
            catch(System.Exception ex)
            {
                // Any other exception ends the task after it is logged; nothing here restarts it.
                Core.GetInstance.FireLogMessage(LogEventArgs.eLevel.Short, "event thread ended: " + ex.Message);
            }
        }

       
        /// <summary>
        /// Signals the task to shutdown.
        /// </summary>
        public void Abort()
        {
            // Only raises the flag and does not wake Monitor.Wait, so stopping can take up to 500
            // ms plus the time of any running callback.
            AbortRequested = true;
            return;
        }

        /// <summary>
        /// Starts the currently held task.
        /// </summary>
        public void Start()
        {
            // Clearing the flag lets an aborted instance start again. Each call creates a new task
            // and overwrites t.
            AbortRequested = false;
            t = new Task(EventThreadMethod);
            t.Start();
        }

        /// <summary>
        /// Blocks the calling thread until the task terminates.
        /// </summary>
        public void Join(int milliseconds)
        {
            if (t != null)
            {
                // Returns after the timeout even if the task is still running. The result of Wait
                // is discarded, so the caller cannot tell which case happened.
                t.Wait(milliseconds);
            }
        }

        /// <summary>
        /// Disposes an instance of the EventThread type.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        { 
            if (t != null)
            {
                try
                {
                    // Task.Dispose throws if the task has not completed, and that exception is
                    // swallowed here. Call Abort and Join first so the task is actually disposed.
                    t.Dispose();
                }
                catch (System.Exception)
                { 
                    //done
                }
            }
        }
        /// <summary>
        /// Disposes an instance of the EventThread type.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
	}
}
