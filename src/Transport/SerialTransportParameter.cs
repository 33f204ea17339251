namespace TORVIMEX.Transport
{

    /// <summary>
    /// This object contains all necessary parameters fot the serial port transport object.
    /// 
    /// Each serial port object needs a valid instance of this class.
    /// </summary>
    public class SerialTransportParameter
    {
        /// <summary>
        /// Internal variable
        /// </summary>
        private string MyPort;
        private uint MyBaudrate;
        private ushort myDataBits;
        private EnumBufferSize MyBufferSize = EnumBufferSize.s4096;

        /// <summary>
        /// This enumeratiopn shows possible buffer sizes for serial transport objects.
        /// 
        /// Atues larger buffer size helps in hard memory context, for example embedded systems, while smaller ones may realize faster transport rates.
        /// </summary>
        public enum EnumBufferSize
        {
            unknown = 0, s4096 = 4096, s8192 = 8192, s16384 = 16384
        };

        public EnumBufferSize BufferSize
        {
            get { return MyBufferSize; }
            set { MyBufferSize = value; }
        }

        public ushort DataBits
        {
            get
            {
                return myDataBits;
            }
            set
            {
                myDataBits = value;
            }
        }

        /// <summary>
        /// This string containts the port name. For example COM32 or /dev/something.
        /// 
        /// Two notes: This string has to be 0 terminated for the win32 raw interface and on linux (at least the machinetalk version)
        /// </summary>
        public string Port
        {
            get { return MyPort; }
            set { MyPort = value; }
        }

        /// <summary>
        /// The baudrate at the external serial device, for example the serial adapter chip from FTDI
        /// </summary>
        public uint Baudrate
        {
            get { return MyBaudrate; }
            set { MyBaudrate = value; }
        }


        #region constructors

        /// <summary>
        /// Standard constructor for automatic ports selection
        /// </summary>
        /// <param name="baudrate">used baudrate</param>
        public SerialTransportParameter(uint baudrate)
        {
            MyPort = "";
            MyBaudrate = baudrate;
            myDataBits = 8;
        }

        /// <summary>
        /// Complete constructor without hw handshake selection
        /// </summary>
        /// <param name="port">port name of the usb port of the serial adapter or standard serial port</param>
        /// <param name="baudrate">baudrate of external serial bus</param>
        /// <param name="buffersize">used serial buffer (internal)</param>
        public SerialTransportParameter(string port, uint baudrate, EnumBufferSize buffersize)
        {
            MyPort = port;
            BufferSize = buffersize;
            MyBaudrate = baudrate;
            myDataBits = 8;
        }

        /// <summary>
        /// Constructor with port and baudrate only
        /// </summary>
        /// <param name="port">port name of the usb port of the serial adapter or standard serial port</param>
        /// <param name="baudrate">baudrate of external serial bus</param>
        public SerialTransportParameter(string port, uint baudrate)
        {
            MyPort = port;
            MyBaudrate = baudrate;
            myDataBits = 8;
        }

        /// <summary>
        /// Constructor with port and baudrate only
        /// </summary>
        /// <param name="port">port name of the usb port of the serial adapter or standard serial port</param>
        /// <param name="baudrate">baudrate of external serial bus</param>
        /// <param name="rtsEnabled">flag for enabled rts pin (usually connected to cts at the other side)</param>
        /// <param name="dtrEnabled">flag for enabled dtr pin (usually connected to dtr at the other side)</param>
        public SerialTransportParameter(string port, uint baudrate, bool rtsEnabled, bool dtrEnabled)
        {
            MyPort = port;
            MyBaudrate = baudrate;
            myDataBits = 8;
        }

        public SerialTransportParameter(string port, uint baudrate, ushort dataBits)
        {
            MyPort = port;
            MyBaudrate = baudrate;
            myDataBits = dataBits;
        }
        #endregion //constructors

        #region update
        /// <summary>
        /// see Object.Equals(obj)
        /// </summary>
        /// <param name="obj">see Object.Equals(obj)</param>
        /// <returns>see Object.Equals(obj)</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }

            SerialTransportParameter a = (SerialTransportParameter)obj;
            if ((this.MyPort == a.MyPort) && (this.Baudrate == a.Baudrate) && (this.DataBits == a.DataBits))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// see Object.GetHashCode()
        /// </summary>
        /// <returns>see Object.GetHasCode()</returns>
        public override int GetHashCode()
        {
            return this.MyPort.GetHashCode();
        }
        #endregion //update

        public override string ToString()
        {
            return "Port: " + this.MyPort + ", baudrate: " + this.Baudrate.ToString() + ", databits: " + this.DataBits.ToString();
        }
    }
}
