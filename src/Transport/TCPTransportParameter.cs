namespace TORVIMEX.Transport
{
    using System;
    using TORVIMEX.Core;
    using TORVIMEX.Core.Exception;
    using System.Net;

    /// <summary>
    /// This class configures the tcp layer connection factored in the "onStart-Object" constructor
    /// </summary>
    public class TCPTransportParameter
    {

        /// <summary>
        /// internal flag for subclasses
        /// </summary>
        private bool MyIsConnectionOpen = false;
        /// <summary>
        /// internal parameter for subclasses
        /// </summary>
        private String MyPort;
        /// <summary>
        /// internal parameter for subclasses
        /// </summary>
        private String MyAddress;

        /// <summary>
        /// Flag for tcp connection active
        /// 
        /// Only internal flag, no setter
        /// </summary>
        public bool IsConnectionOpen
        {
            get
            {
                return MyIsConnectionOpen;
            }
            internal set
            {
                MyIsConnectionOpen = value;
            }
        }

        /// <summary>
        /// Parameter address, for server "*" may be used to set IP part to zero
        /// 
        /// only setter before tcp channel is open
        /// </summary>
        public String Address
        {
            get
            {
                return MyAddress;
            }
            set
            {
                if (MyIsConnectionOpen)
                {
                    throw new InvalidArgumentException("Setting is only allowed if connection is closed");
                }
                this.MyAddress = value;
            }
        }

        /// <summary>
        /// Parameter port, to be distinct against other protocols or instances
        /// 
        /// only setter before tcp channel is open
        /// </summary>
        public String Port
        {
            get
            {
                return MyPort;
            }
            set
            {
                if (MyIsConnectionOpen)
                {
                    throw new InvalidArgumentException("Setting is only allowed if connection is closed");
                }
                this.MyPort = value;
            }
        }


        /// <summary>
        /// The torvimex own constructor. In general torvimex uses the same tcp ports. 
        /// </summary>
        /// <param name="address">IP (default network card, for multi-network ip-adapter systems also local constraint) as string with quad tripple notation or "*" for all IP-Adapter</param>
        /// <param name="port">tcp port number (not IP-port)</param>
        public TCPTransportParameter(String address, String port)
        {
            this.Address = address;
            this.Port = port;
        }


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

            TCPTransportParameter a = (TCPTransportParameter)obj;
            if (a.Address.Equals(this.Address) && a.Port.Equals(this.Port))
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
            return Convert.ToInt32(this.Address.GetHashCode()) + this.Port.GetHashCode();
        }
        #endregion //update

        public override string ToString()
        {
            return "IPAddress: " + this.Address.ToString() + ", port: " + this.MyPort.ToString();
        }
    }
}
