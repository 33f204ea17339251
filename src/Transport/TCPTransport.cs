namespace TORVIMEX.Transport
{
    using System;
    using TORVIMEX.Core.Exception;
    using TORVIMEX.Core;
    using TORVIMEX.schemas_galdevia_org.device;
    using System.Net.Sockets;

    /// <summary>
    /// This is a example implementation of the TCP stack for torvimex.
    /// 
    /// Therefore the two peers of the torvimex TCP standard is implemented here. With datagram support and services.
    /// 
    /// This layer is only for MCU devices in mind, but it can be easily remapped to a serial transport interface.
    /// </summary>
    public class TCPTransport : ITransport, IDisposable
    {

        /// <summary>
        /// the internal parameter object
        /// </summary>
        private TCPTransportParameter MyParameter;

        /// <summary>
        /// The internal tcp client instance
        /// </summary>
        private System.Net.Sockets.TcpClient MyClient;

        #region update
        public event System.EventHandler TransportClosed;

        public event System.EventHandler<TransportMessageEventArgs> NewMessage;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameter"></param>
        public TCPTransport(TCPTransportParameter parameter)
        {
            MyParameter = parameter;
        }

        /// <summary>
        /// This method closes the TCP socket.
        /// Context: is open
        /// Postcondition: not open
        /// </summary>
        public void Close()
        {
            if (MyClient == null)
            {
                return;
            }
            try
            {
                MyClient.Close();
            }
            catch (System.Exception)
            {
            }
            MyClient = null;

            if (TransportClosed != null)
            {
                TransportClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// This method returns true if a valid TCP client is connected.
        /// </summary>
        /// <returns></returns>
        public bool IsOpen()
        {
            if (MyParameter == null)
                return false;
            if (MyClient == null)
                return false;
            else
                return MyClient.Connected;
        }

        /// <summary>
        /// This method Opens a new connection to the remote peer with the configuration of the constructor time parameter.
        /// </summary>
        /// <returns></returns>
        public bool Open()
        {
            try
            {
                MyClient = new System.Net.Sockets.TcpClient(MyParameter.Address, int.Parse(MyParameter.Port));

            }
            catch (System.Exception)
            {
                MyClient = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method receives data. If no connection is opened, an empty array is returned.
        /// 
        /// If no data is available, a single byte is read from the stream.
        /// If data is available, the complete receive buffer in the tcp stack is returned.
        /// </summary>
        /// <returns></returns>
        public byte[] Receive()
        {
            if (!IsOpen())
            {
                return new byte[0];
            }
            if (MyClient == null)
            {
                return new byte[0];
            }

            int lg = MyClient.Available;
            if (lg == 0)
            {

                int wert = MyClient.GetStream().ReadByte();
                if (wert == -1)
                {
                    return new byte[0];
                }
                else
                {
                    return new byte[] { (byte)wert };
                }

            }
            byte[] message = new byte[lg];

            int n = MyClient.Client.Receive(message);
            if (n != lg)
            {
                byte[] retourLen = new byte[n];
                Array.Copy(message, 0, retourLen, 0, n);
                return retourLen;
            }
            else
            {
                return message;
            }
        }

        /// <summary>
        /// This method sends messages if a connection was established. It sends the message via TCP to the other peer.
        /// </summary>
        /// <param name="message"></param>
        public void Send(byte[] message)
        {
            if (!IsOpen())
            {
                throw new ConnectionException("Connection must first be opened");
            }
            if (MyClient == null)
            {
                return;
            }

            try
            {
                MyClient.Client.Send(message);
            }
            catch (System.Exception ee)
            {
                throw new ConnectionException("Send failed", ee);
            }
        }

        public void Dispose()
        {
            Close();
        }

        #endregion
    }
}
