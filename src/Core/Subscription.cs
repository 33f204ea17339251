/*
 * Holds one subscription: the transport ID, callback, service index and variable index it was made
 * with. Two subscriptions are equal only when all four values match.
 */
using System;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core
{
    public class Subscription
    {
        int MyServiceIndex;
        int MyVariableIndex;
        int MyTransportID;
        EventHandler<VariableChangedEventArgs> MyCallbackPointer;
        public int ServiceIndex { get { return MyServiceIndex; } }
        public int VariableIndex { get { return MyVariableIndex; } set { MyVariableIndex = value; } }
        public int TransportID { get { return MyTransportID; } }
        public EventHandler<VariableChangedEventArgs> CallbackPointer { get { return MyCallbackPointer; } }

        public Subscription(int transportID, EventHandler<VariableChangedEventArgs> CallbackPointer, int serviceIndex, int variableIndex)
        {
            MyTransportID = transportID;
            MyCallbackPointer = CallbackPointer;
            MyServiceIndex = serviceIndex;
            MyVariableIndex = variableIndex;
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is Subscription))
                return false;
            Subscription sub = (Subscription)obj;
            // Callbacks compare by delegate equality, so the same method on the same target counts
            // as the same callback even when the two delegate objects are separate instances.
            if (sub.CallbackPointer == CallbackPointer && sub.ServiceIndex == ServiceIndex && TransportID == sub.TransportID && VariableIndex == sub.VariableIndex)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            // VariableIndex is left out of the sum, so changing it through its setter can change
            // equality but never the hash code.
            return CallbackPointer.GetHashCode() + ServiceIndex + TransportID;
        }
    }
}
