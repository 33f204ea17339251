namespace TORVIMEX.Level1
{
    using System;

    /// <summary>
    /// this class stores a variable change event
    /// </summary>
    public class VariableChangedEventArgs : EventArgs
    {
        /// <summary>
        /// reference to the device object.
        /// </summary>
        private int transportID;

        /// <summary>
        /// reference to the service.
        /// </summary>
        private int serviceIndex;

        /// <summary>
        /// reference to the variable.
        /// </summary>
        private int varIndex;

        /// <summary>
        /// value of the variable.
        /// </summary>
        private TORVIMEXValue MyVarValue;

        /// <summary>
        /// Gets or sets the value of the var.
        /// </summary>
        /// <value>
        /// The value of the var.
        /// </value>
        public TORVIMEXValue VarValue { get { return this.MyVarValue; } set { this.MyVarValue = value; } }

        /// <summary>
        /// Gets or sets the index of the var.
        /// </summary>
        /// <value>
        /// The index of the var.
        /// </value>
        public int VarIndex { get { return this.varIndex; } set { this.varIndex = value; } }

        /// <summary>
        /// Gets or sets the index of the service.
        /// </summary>
        /// <value>
        /// The index of the service.
        /// </value>
        public int ServiceIndex { get { return this.serviceIndex; } set { this.serviceIndex = value; } }

        /// <summary>
        /// Gets or sets the transport ID.
        /// </summary>
        /// <value>
        /// The transport ID.
        /// </value>
        public int TransportID { get { return this.transportID; } set { this.transportID = value; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableChangedEventArgs"/> class.
        /// </summary>
        /// <param name="transportID">The transport ID.</param>
        /// <param name="serviceIndex">The service index.</param>
        /// <param name="varIndex">The variable index.</param>
        /// <param name="varValue">The variable value.</param>
        public VariableChangedEventArgs(int transportID, int serviceIndex, int varIndex, TORVIMEXValue varValue)
        {
            this.TransportID = transportID;
            this.ServiceIndex = serviceIndex;
            this.VarIndex = varIndex;
            this.VarValue = varValue;
        }
    }
}
