namespace TORVIMEX.Level1
{
    using System.Text;

    /// <summary>
    /// value type
    /// </summary>
    public class TORVIMEXValue
    {
        /// <summary>
        /// is represents binary data (not dependent).
        /// </summary>
        private byte[] rawValue;

        /// <summary>
        /// Gets the value as string.
        /// </summary>
        /// <value>
        /// The value as string.
        /// </value>
        public string GetValueAsString
        {
            get
            {
                return Encoding.UTF8.GetString(this.RawValue);
            }
        }

        /// <summary>
        /// Gets or sets the raw value.
        /// </summary>
        /// <value>
        /// The raw value.
        /// </value>
        public byte[] RawValue { get { return this.rawValue; } set { this.rawValue = value; } }

        /// <summary>
        /// Gets the value as binary data.
        /// </summary>
        /// <returns>The raw value.</returns>
        public byte[] GetValueAsBinaryData()
        {
            return this.RawValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TORVIMEXValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public TORVIMEXValue(byte[] value)
        {
            this.RawValue = value;
        }
    }
}
