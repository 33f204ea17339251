namespace TORVIMEX.Level1
{
    /// <summary>
    /// Level 1 argument of action.
    /// </summary>
    public class Level1Argument
    {
        /// <summary>
        /// index of argument
        /// </summary>
        private int index;

        /// <summary>
        /// value of argument.
        /// </summary>
        private TORVIMEXValue argValue;

        /// <summary>Initializes a new instance of the <see cref="Level1Argument"/> class.</summary>
        /// <param name="index">index of argument in action</param>
        /// <param name="value">value of argument</param>
        public Level1Argument(int index, TORVIMEXValue value)
        {
            this.Index = index;
            this.Value = value;
        }

        /// <summary>Initializes a new instance of the <see cref="Level1Argument"/> class.</summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public Level1Argument(int index, byte[] value)
        {
            this.Index = index;
            this.Value = new TORVIMEXValue(value);
        }

        /// <summary>Gets or sets the index.</summary>
        /// <value>
        /// index of argument in service
        /// </value>
        public int Index { get { return this.index; } set { this.index = value; } }

        /// <summary>Gets or sets the value.</summary>
        /// <value>
        /// The value of arg.
        /// </value>
        public TORVIMEXValue Value { get { return this.argValue; } set { this.argValue = value; } }
    }
}
