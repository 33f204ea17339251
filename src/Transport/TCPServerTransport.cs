namespace TORVIMEX.Transport
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using TORVIMEX.Core.Exception;
    using System.IO;

    /// <summary>
    /// This class shows an example implementation of a TCP based server transport system
    /// 
    /// At the moment it turned out that it works not reliable and sporadic errors may occure.
    /// </summary>
    public class TCPServerTransport : ITransport
    {
        /// <summary>
        /// This static method can be used/called as helper method to more conform with other transport layer connections.
        /// 
        /// The annoying behaviour of serial transport layers is, that they are usually available and therefore not accepted.
        /// 
        /// It may be recommended to use active and passive (polling behaviour) with help of the serial transport and passive (command based) with help of the TCP variants.
        /// </summary>
        /// <param name="listener">bound and active TCP port listener</param>
        /// <param name="ms">time for polling new connections</param>
        /// <returns>null if no new connection has been established or a server transport transport object which is already connected.</returns>
        public static TCPServerTransport StartAcceptNewConnection(TcpListener listener, int ms)
        {
            try
            {
                DateTime d1 = DateTime.Now;

                while (DateTime.Now.Subtract(d1).TotalMilliseconds < ms)
                {
                    if (listener.Pending())
                    {
                        TCPServerTransport retour = new TCPServerTransport(listener.AcceptTcpClient());
                        return retour;
                    }
                    Thread.Sleep(100);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the active client IPAddress or null if none is connected
        /// </summary>
        /// <returns></returns>
        public IPAddress getClienIP()
        {
            lock (this)
            {
                if (MyClient == null)
                {
                    return null;
                }
                return ((IPEndPoint)MyClient.Client.RemoteEndPoint).Address;
            }
        }

        /// <summary>
        /// internal used parameter member
        /// </summary>
        private IPAddress MyAdress;

        /// <summary>
        /// internal used parameter member
        /// </summary>
        private int MyPort;

        /// <summary>
        /// internal used listener member, if server.
        /// </summary>
        private TcpListener MyListener;


        /// <summary>
        /// internal used TCP client object.
        /// </summary>
        private TcpClient MyClient;

        private NetworkStream MyStream;

        /// <summary>
        /// Constructor for already connected clients
        /// </summary>
        /// <param name="client">the accepted or established client</param>
        public TCPServerTransport(TcpClient client)
        {

            MyListener = null;
            MyClient = client;
            MyStream = client.GetStream();
            MyClient = client;

            isOpen = true;
        }

        /// <summary>
        /// Accepts a IPAdress and UDP Port number that should be listened to for incoming connections
        /// </summary>
        /// <param name="a">ip number or "null" for ip-adress zero (all available network connections including IPv6</param>
        /// <param name="port">tcp port number for the server</param>
        public TCPServerTransport(IPAddress a, int port)
        {
            MyAdress = a;
            MyPort = port;
        }


        /* (non-Javadoc)
         * 
         * @see torvimex.transport.ClientConnectionInterface#getConnectionType()
         */
        public string ConnectionType
        {
            get { return "TCP"; }
        }
        /* (non-Javadoc)
         * 
         * @see torvimex.transport.ClientConnectionInterface#send(byte[])
         */
        public void Send(byte[] UTF8_Message)
        {
            if ((MyClient == null) || (MyStream == null))
            {
                throw new Exception("Serial Port is not open");
            }

            try
            {
                MyStream.Write(UTF8_Message, 0, UTF8_Message.Length);
                MyStream.Flush();
            }
            catch (System.ObjectDisposedException)
            {
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
                acceptnewOne();
            }
            catch (System.IO.IOException )
            {
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
                acceptnewOne();
            }
            catch (Exception)
            {
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
                acceptnewOne();
            }
        }
        /* (non-Javadoc)
         * 
         * @see torvimex.transport.ClientConnectionInterface#receive()
         */
        public byte[] Receive()
        {

            if (this.MyClient == null)
            {
                if (MyListener != null)
                {
                    // the listener is still waiting for a client
                    Thread.Sleep(100);
                    return new byte[0];
                }
                throw new ConnectionException("Connection must first be opened");
            }

            if (!this.MyClient.Connected)
            {
                acceptnewOne();
                return new byte[0];
            }

            if (!this.IsOpen())
            {
                throw new ConnectionException("Connection must first be opened");
            }

            byte[] message = null;
            int ok = 0;
            try
            {
                int lg = MyClient.Available;
                if (lg == 0)
                {
                    int wert = MyStream.ReadByte();
                    if (wert == -1)
                    {
                        acceptnewOne();
                        return new byte[0];
                    }
                    else
                    {
                        return new byte[] { (byte)wert };
                    }
                }
                else
                {
                    message = new byte[lg];
                    ok = MyStream.Read(message, 0, message.Length);
                    if (ok == 0)
                    {
                        return new byte[0];
                    }
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
                acceptnewOne();
                return new byte[0];
            }
            catch (System.ObjectDisposedException)
            {
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
                acceptnewOne();
                return new byte[0];
            }
            catch (System.IO.IOException)
            {
                //this happens if the remote side has disconnected the transport layer
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
                acceptnewOne();

                return new byte[0];
            }

            if (message.Length != ok)
            {
                byte[] retourLen = new byte[ok];
                Array.Copy(message, 0, retourLen, 0, ok);
                return retourLen;
            }
            return message;
        }

        /* (non-Javadoc)
         * 
         * @see torvimex.transport.ClientConnectionInterface#open()
         */
        public bool Open()
        {


            try
            {
                if (IsOpen())
                    return true;

                if (MyAdress == null)
                {
                    MyListener = TcpListener.Create(MyPort);
                }
                else
                {
                    MyListener = new TcpListener(MyAdress, MyPort);
                }
                MyListener.Start();

                abortAccept = false;
                Thread acceptTread = new System.Threading.Thread(AcceptClient);
                acceptTread.Start();
                isOpen = true;
            }
            catch (System.InvalidCastException e)
            {
                throw new InvalidArgumentException("expected TCPConnectionParameter", e);
            }
            catch (System.ArgumentNullException e)
            {
                throw new InvalidArgumentException("Address parameter is null", e);
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                throw new InvalidArgumentException("Port parameter is out of range", e);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                TORVIMEX.Core.Exception.ConnectionException.ErrorCodes errorCode = TORVIMEX.Core.Exception.ConnectionException.ErrorCodes.ObjectDisposed;
                throw new ConnectionException(errorCode, e.Message);
            }
            catch (System.ObjectDisposedException e)
            {
                TORVIMEX.Core.Exception.ConnectionException.ErrorCodes errorCode = TORVIMEX.Core.Exception.ConnectionException.ErrorCodes.ObjectDisposed;
                throw new ConnectionException(errorCode, e.Message);
            }


            return true;
        }


        public void acceptnewOne()
        {
            try
            {
                if (MyClient != null)
                {
                    MyClient.Close();
                }
            }
            catch (System.Exception)
            {
            }
            lock (this)
            {
                MyClient = null;
            }
            MyStream = null;

            if (MyListener != null)
            {
                Thread acceptTread = new System.Threading.Thread(AcceptClient);
                acceptTread.Start();
            }
        }

        /// <summary>
        /// This method is called when another thread is accepting a new client.
        /// 
        /// It sets two class variables and may raise events, if a new client was accepted.
        /// </summary>
        private void AcceptClient()
        {
            try
            {
                TcpListener listener = MyListener;
                bool end = false;
                while (!end)
                {
                    if (listener.Pending())
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        MyStream = client.GetStream();
                        MyClient = client;
                        Console.WriteLine("accepted!");
                        end = true;
                    }
                    else
                    {
                        Thread.Sleep(300);
                    }
                    if (this.abortAccept)
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            return;
        }


        /* (non-Javadoc)
         * 
         * @see torvimex.transport.ClientConnectionInterface#isOpen()
         */
        private bool isOpen;

        public event System.EventHandler TransportClosed;

        public event System.EventHandler<TransportMessageEventArgs> NewMessage;

        public bool IsOpen()
        {
            return isOpen;
        }

        /// <summary>
        /// flag for aborting accept thread
        /// </summary>
        private bool abortAccept = false;

        /* (non-Javadoc)
         * 
         * @see torvimex.transport.ClientConnectionInterface#close()
         */
        public void Close()
        {
            isOpen = false;
            abortAccept = true;
            {
                if (MyClient != null)
                {
                    lock (this)
                    {
                        MyClient.Close();
                        MyClient = null;
                    }
                }
                if (MyListener != null)
                {
                    MyListener.Stop();
                }
                MyListener = null;

                MyStream = null;

                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Returns true, if a new frame of torvimex bytes may transmitted or parsed.
        /// 
        /// This "main" method is used for linux systems and unit testing
        /// </summary>
        /// <returns></returns>
        public bool IsDataAvailable()
        {
            if (MyClient == null)
            {
                return false;
            }
            else
            {
                return MyClient.Available != 0;
            }
        }
    }
}
