namespace TORVIMEX.Level2
{
    using System;
    using System.Collections.Generic;

    using TORVIMEX.Core.Description;
    using TORVIMEX.Core.Exception;
    using TORVIMEX.Level1;

    /// <summary>
    /// Implementation of the service interface.
    /// </summary>
    public class Service : IService
    {
        /// <summary>
        /// Subscription dictionary
        /// </summary>
        private Dictionary<int, List<IServiceCallback>> Subscriptions;

        /// <summary>
        /// Transport Identifier
        /// </summary>
        private int MyTransportIdentifier;

        /// <summary>
        /// The Service Index
        /// </summary>
        private int MyServiceIndex;

        /// <summary>
        /// The Service Id
        /// </summary>
        private string MyId;

        /// <summary>
        /// The Service Type
        /// </summary>
        private string MyServiceTypeIdentifier;

        /// <summary>
        /// Service Description
        /// </summary>
        private ServiceDescription MyTORVIMEXServiceDescription;

        /// <summary>
        /// All Actions
        /// </summary>
        private Dictionary<string, ServiceAction> MyActions;

        /// <summary>
        /// State Variables
        /// </summary>
        private Dictionary<string, Variable> MyStateVariables;

        /// <summary>
        /// Service Loaded
        /// </summary>
        private bool MyServiceLoaded;

        /// <summary>
        /// The core
        /// </summary>
        private Core.Core core;

        /// <summary>
        /// Is service load
        /// </summary>
        public bool ServiceLoaded { get { return this.MyServiceLoaded; } }
        private object lockLoad = new object();

        // the parent device
        private IDevice MyDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="Service"/> class.
        /// CTOR with lost of params because we are creating a service with all 
        /// available information.
        /// </summary>
        /// <param name="device">Parent Device</param>
        /// <param name="serviceInfo">Service info (id, 
        /// type and service description needed)</param>
        internal Service(IDevice device, TORVIMEX.Core.Description.Service serviceInfo, int transportIdentifier, int serviceIndex, ServiceDescription serviceDescription)
        {
            core = Core.Core.GetInstance;
            MyTransportIdentifier = transportIdentifier;
            MyDevice = device;
            MyTORVIMEXServiceDescription = serviceDescription;
            MyServiceIndex = serviceIndex;
            Subscriptions = new Dictionary<int, List<IServiceCallback>>();
            MyActions = new Dictionary<string, ServiceAction>();
            MyStateVariables = new Dictionary<string, Variable>();
            MyServiceTypeIdentifier = serviceInfo.ServiceType;
            MyId = serviceInfo.ServiceId;
            if (MyTORVIMEXServiceDescription != null)
            {
                this.LoadService();
                this.MyServiceLoaded = true;
            }
            else
            {
                this.LoadService();
            }
        }
        
        /// <summary>
        /// Loads the service.
        /// </summary>
        public void LoadService()
        {
            lock (this.lockLoad)
            {
                if (this.ServiceLoaded) return;
                if (this.MyTORVIMEXServiceDescription == null)
                {
                    // try to get service description from cache
                    this.MyTORVIMEXServiceDescription = ((ServiceDescription)
                        DescriptionCache.GetInstance.
                        GetDescription(this.MyServiceIndex, Core.Description.Description.DescriptionTypes.ServiceDescription, this.MyDevice.Type));
                    // works just for this device, because childs can have the same indicies and 
                    // different services
                    if (this.MyTORVIMEXServiceDescription == null)
                    {
                        this.MyTORVIMEXServiceDescription = (ServiceDescription)core.GetDescription(this.MyTransportIdentifier, this.MyServiceIndex, Core.Description.Description.DescriptionTypes.ServiceDescription);
                    }
                }
            }
            this.MyServiceTypeIdentifier = this.MyTORVIMEXServiceDescription.ServiceType;

            foreach (Core.Description.Variable variable in this.MyTORVIMEXServiceDescription.variableList)
            {
                if (MyStateVariables.ContainsKey(variable.Name))
                {
                    throw new TORVIMEXException("variables already contains variable with name: " + variable.Name + ", Service: " + this.MyServiceTypeIdentifier);
                }
                MyStateVariables.Add(variable.Name, new Variable(variable.VariableIndex, variable.Name, variable.DataType, variable.Flags));
            }

            foreach (TORVIMEX.Core.Description.Action action in this.MyTORVIMEXServiceDescription.ActionList)
            {
                ServiceAction myAction = new ServiceAction(action.Name, action.ActionIndex);
                
                List<TORVIMEX.Core.Description.Argument> args = action.ArgumentList;
                //Check if ArgumentDescription is correct. This is necessary, because there can be in- /out-Arguments 
                //with holes in their index numbering. The parameters have to be in order of index, 
                //but the Contents of the ArgumentList-Objects in the Description-Object don't have to be in order.
                Dictionary<int, TORVIMEX.Core.Description.Argument> argNamesByIndex = new Dictionary<int, TORVIMEX.Core.Description.Argument>();
                foreach (TORVIMEX.Core.Description.Argument arg in args)
                {
                    if (argNamesByIndex.ContainsKey(arg.ArgumentIndex))
                    {
                        throw new TORVIMEX.Core.Exception.TORVIMEXException("Arguments already contains argument with same index: "
                        + arg.ArgumentIndex + ", name: " + arg.Name + ", action: " + action.Name + ", service: " + this.ServiceTypeIdentifier);
                    }
                    argNamesByIndex.Add(arg.ArgumentIndex, arg);
                }

                //Sort the indices
                List<int> sortedIndices = new List<int>(argNamesByIndex.Keys);
                sortedIndices.Sort();

                foreach (int i in sortedIndices)
                {
                    TORVIMEX.Core.Description.Argument arg = argNamesByIndex[i];
                    Level2Argument argum = null;

                    if (argum == null)
                    {
                        argum = new Level2Argument(arg.Name, arg.ArgumentIndex, null, arg.DataType);
                    }
                    if (arg.Direction == Core.Description.Argument.DirectionEnum.In)
                    {
                        myAction.InArgs.Add(argum);
                    }
                    else
                    {
                        myAction.OutArgs.Add(argum);
                    }
                }
                if (MyActions.ContainsKey(myAction.Name))
                {
                    throw new TORVIMEX.Core.Exception.TORVIMEXException("Actions already contains action with same name: "
                        + myAction.Name + ", service: " + this.ServiceTypeIdentifier);
                }
                MyActions.Add(myAction.Name, myAction);
            }
            this.MyServiceLoaded = true;
        }

        /// <summary>
        /// Gets service id.
        /// </summary>
        public string Id
        {
            get
            {
                return this.MyId;
            }
        }

        /// <summary>
        /// Gets the service type identifier.
        /// </summary>
        /// <value>The get service identifier.</value>
        public string ServiceTypeIdentifier { get { return this.MyServiceTypeIdentifier; } }

        /// <summary>
        /// removes a callback method for event notification.
        /// </summary>
        /// <param name="callback">A reference to the callback method.</param>
        /// <param name="variableName">The name of the variable.</param>
        public void RemoveEventCallback(IServiceCallback callback, string variableName)
        {

            Variable variable = null;

            lock (Subscriptions)
            {
                int[] variableIndizes = new int[this.ServiceDescription.variableList.Count];
                int index = 0;
                foreach (Variable i in MyStateVariables.Values)
                {
                    variableIndizes[index++] = i.VariableIndex;
                    if (i.Name == variableName)
                    {
                        variable = i;
                    }
                }
                if (variable == null)
                {
                    throw new InvalidArgumentException("Variable not found");
                }

                if (Subscriptions.ContainsKey(variable.VariableIndex)
                    && Subscriptions[variable.VariableIndex].Contains(callback))
                {
                    Subscriptions[variable.VariableIndex].Remove(callback);
                    if (Subscriptions[variable.VariableIndex].Count == 0)
                    {
                        Subscriptions.Remove(variable.VariableIndex);
                    }
                }

                if (Subscriptions.Count == 0)
                {
                    //we have to unsubscribe from all because the level1 callback method isn't generic enough
                    Core.Core.GetInstance.UnSubscribeFromEvents(
                        this.MyTransportIdentifier,
                        this.MyServiceIndex,
                        variableIndizes, EventCallbackTORVIMEX);
                }
            }
        }

        /// <summary>
        /// adds a callback method for event notification.
        /// </summary>
        /// <param name="callback">A reference to the callback method.</param>
        /// <param name="variableName">The name of the variable.</param>
        public void AddEventCallback(IServiceCallback callback, string variableName)
        {
            if (!this.ServiceLoaded)
            {
                this.LoadService();
            }

            bool stateVariableExistsInSubscritions = true;

            int index = -1;

            int[] variableIndizes = new int[ServiceDescription.variableList.Count];

            int counter = 0;

            foreach (Variable i in ServiceDescription.variableList)
            {
                variableIndizes[counter++] = i.VariableIndex;
                if (i.Name == variableName)
                {
                    index = i.VariableIndex;
                }
            }
            if (index == -1)
            {
                throw new InvalidArgumentException("Variable not found");
            }

            lock (Subscriptions) //we have to lock to not allow simultanious modification of subscriptions
            {
                if (!Subscriptions.ContainsKey(index))
                {
                    stateVariableExistsInSubscritions = false;
                    Subscriptions.Add(index, new List<IServiceCallback>());
                }
            }

            lock (Subscriptions)
            {
                //add our callback to the subscriptions
                Subscriptions[index].Add(callback);
            }


            try
            {
                lock (Subscriptions)
                {
                    if (!stateVariableExistsInSubscritions && Subscriptions.Count == 1) //it's the first subcription
                    {
                        Core.Core.GetInstance.SubscribeToEvents(
                            this.MyTransportIdentifier,
                            this.MyServiceIndex,
                            variableIndizes, new EventHandler<VariableChangedEventArgs>(EventCallbackTORVIMEX));
                    }
                }
            }
            catch (Exception)
            {
                //something went wrong so we remove our callback and escalate exception
                if (!stateVariableExistsInSubscritions)
                {
                    lock (Subscriptions)
                    {
                        Subscriptions.Remove(index);
                    }
                }
                //And escalate object to caller
                throw;
            }
        }

        /// <summary>
        /// Invokes a action.
        /// </summary>
        /// <param name="bstrActionName">Name of the action.</param>
        /// <param name="argumentsIn">The in arguments.</param>
        /// <param name="argumentsOut">The out arguments.</param>
        public void InvokeAction(string bstrActionName, Dictionary<string, object> argumentsIn, ref Dictionary<string, object> argumentsOut)
        {
            if (!this.ServiceLoaded)
            {
                this.LoadService();
            }

            if (!MyActions.ContainsKey(bstrActionName))
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException("Action not found, was: '" + bstrActionName + "'");
            }

            ServiceAction action = MyActions[bstrActionName];
            List<Level1Argument> inArgs = new List<Level1Argument>();

            if (action.InArgs.Count != argumentsIn.Count)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException("Invalid in args count expected: "
                    + action.InArgs.Count + ", but was: " + argumentsIn.Count);
            }
            foreach (Level2Argument arg in action.InArgs)
            {
                if (!argumentsIn.ContainsKey(arg.Name))
                {
                    throw new TORVIMEX.Core.Exception.TORVIMEXException("inarg not found: name: '" + arg.Name + "'");
                }
                arg.Value = argumentsIn[arg.Name];
                Level1Argument a = new Level1Argument(arg.Index, Core.DataType.ByteArrayFromValue(arg.DataType, argumentsIn[arg.Name]));
                inArgs.Add(a);
            }

            List<Level1Argument> retVal;
            retVal = Core.Core.GetInstance.InvokeAction(this.MyTransportIdentifier, this.MyServiceIndex, action.Index, inArgs);
            if (action.OutArgs.Count != retVal.Count)
            {
                string concated = "";
                foreach (Level1Argument l1arg in retVal)
                {
                    concated += ", Value: '" + l1arg.Value + "'";
                }
                throw new TORVIMEX.Core.Exception.TORVIMEXException("Outargs expected: " + action.OutArgs.Count + ", Received: " + retVal.Count);
            }
            foreach (Level2Argument outArg in action.OutArgs)
            {
                if (outArg.Index - argumentsIn.Count >= retVal.Count)
                {
                    throw new TORVIMEX.Core.Exception.TORVIMEXException("Argument Indices wrong");
                }
                argumentsOut.Add(outArg.Name, Core.DataType.ValueFromByteArray(outArg.DataType, retVal[outArg.Index - inArgs.Count].Value.RawValue));
            }
        }

        /// <summary>
        /// Updates a variable.
        /// </summary>
        /// <param name="bstrVariableName">Name of the variable.</param>
        /// <param name="newValue">The new value.</param>
        public void UpdateVariable(string bstrVariableName, object newValue)
        {
            if (!this.ServiceLoaded)
            {
                this.LoadService();
            }

            if (!MyStateVariables.ContainsKey(bstrVariableName))
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(bstrVariableName);
            }
            Variable result = MyStateVariables[bstrVariableName];

            if (result.VariableIndex < 0)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException("");
            }
            TORVIMEXValue payload = new TORVIMEXValue(Core.DataType.ByteArrayFromValue(result.DataType, newValue));
            Core.Core.GetInstance.UpdateVariable(this.MyTransportIdentifier, this.MyServiceIndex, result.VariableIndex, payload);
        }

        /// <summary>
        /// Queries a variable.
        /// </summary>
        /// <param name="bstrVariableName">Name of the variable.</param>
        /// <returns>
        /// value of the variable
        /// </returns>
        public object QueryVariable(string bstrVariableName)
        {
            if (!this.ServiceLoaded)
            {
                this.LoadService();
            }

            if (!MyStateVariables.ContainsKey(bstrVariableName))
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException(bstrVariableName);
            }

            Variable result = MyStateVariables[bstrVariableName];

            if (result.VariableIndex < 0)
            {
                throw new TORVIMEX.Core.Exception.TORVIMEXException("variable index must be >= 0");
            }
            TORVIMEXValue retVal = Core.Core.GetInstance.QueryVariable(this.MyTransportIdentifier, this.MyServiceIndex, result.VariableIndex);
            return Core.DataType.ValueFromByteArray(result.DataType, retVal.RawValue);
        }

        /// <summary>
        /// Event call back for signals.
        /// </summary>
        /// <param name="sender">sender of the event.</param>
        /// <param name="e">The <see cref="VariableChangedEventArgs"/> instance containing the event data.</param>
        private void EventCallbackTORVIMEX(object sender, VariableChangedEventArgs e)
        {
            Variable variable = null;
            //convert signal name of variable name
            foreach (Variable i in MyStateVariables.Values)
            {
                if (i.VariableIndex == e.VarIndex)
                {
                    variable = i;
                    break;
                }
            }
            if (variable == null)
            {
                return;
            }

            List<IServiceCallback> badCallbacks = null;
            //call user callbacks
            {
                List<IServiceCallback> subscribers = null;
                lock (Subscriptions)
                {
                    foreach (int i in Subscriptions.Keys)
                    {
                        if (i == e.VarIndex)
                        {
                            subscribers = new List<IServiceCallback>(Subscriptions[i]);
                        }
                    }
                }

                if (subscribers == null)
                {
                    //no subscribers so return
                    return;
                }

                foreach (IServiceCallback callbackToUser in subscribers)
                {
                    try
                    {
                        Core.DataType.ValueFromByteArray(variable.DataType, e.VarValue.RawValue);
                    }
                    catch (Exception ex)
                    {
                        if (ex is System.FormatException
                            || ex is InvalidCastException
                            || ex is TORVIMEX.Core.Exception.TORVIMEXException
                            || ex is InvalidArgumentException)
                        {
                            continue;
                        }
                        else
                        {
                            throw;
                        }
                    }

                    try
                    {
                        callbackToUser(this, variable.Name, Core.DataType.ValueFromByteArray(variable.DataType, e.VarValue.RawValue));
                    }
                    catch (Exception)
                    {
                        if (badCallbacks == null)
                        {
                            badCallbacks = new List<IServiceCallback>();
                        }
                        badCallbacks.Add(callbackToUser);
                    }
                }

                //if we have some bad callbacks unsubscribe them
                if (badCallbacks != null)
                {
                    foreach (IServiceCallback cc in badCallbacks)
                    {
                        lock (Subscriptions)
                        {
                            Subscriptions[e.VarIndex].Remove(cc);
                        }
                    }
                    badCallbacks.Clear();
                    badCallbacks = null;
                }
            }
        }


        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is Service))
            {
                return false;
            }
            Service s = (Service)obj;
            return s.MyTransportIdentifier == this.MyTransportIdentifier && s.MyServiceIndex == this.MyServiceIndex;
        }

        /// <summary>
        /// Gets the service description.
        /// </summary>
        /// <value>The service description.</value>
        public ServiceDescription ServiceDescription
        {
            get
            {
                return this.MyTORVIMEXServiceDescription;
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="object" />.
        /// </returns>
        public override int GetHashCode()
        {
            return MyTransportIdentifier * 100 + this.MyServiceIndex;
        }

        /// <summary>
        /// Gets the parent Device
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public IDevice Device { get { return this.MyDevice; } }
    }
}
