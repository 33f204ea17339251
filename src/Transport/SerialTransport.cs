namespace TORVIMEX.Transport
{
    using System;
    using System.IO.Ports;
    using System.IO;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using TORVIMEX.Core.Exception;
    using System.Threading.Tasks;

    /// <summary>
    /// This transport layer connection object uses serial interfaces to transport TORVIMEX messages to a corresponding hardware device.
    /// </summary>
    public class SerialTransport : ITransport, IDisposable
    {




        private SerialPort MySerialPort;

        Task MySendTask;


        bool AbortSendTask = false;

        #region update
        private SerialTransportParameter parameter;

        public event System.EventHandler TransportClosed;


        public event System.EventHandler<TransportMessageEventArgs> NewMessage;


        private object syncObject = new object();
        private object lockReceive = new object();
        private object lockCloseMethod = new object();
        private object lockSend = new object();

        private Queue<byte[]> MySends = new Queue<byte[]>();

        public SerialTransport(SerialTransportParameter parameter)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// <see cref="ITransport.Equals"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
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

            SerialTransport v2 = (SerialTransport)obj;
            if (this.Parameter.Equals(v2.parameter))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// see Object.GetHashCode()
        /// </summary>
        /// <returns>see Object.GetHashCode()</returns>
        public override int GetHashCode()
        {
            return this.Parameter.GetHashCode();
        }
        #endregion //update

        /// <summary>
        /// This helper class stores useful information about usb devices
        /// This objects are important with the 'getIXDOPComs' 
        /// so that it's possible to read the hardware id of usb serial devices.
        /// It is also possible to read the current com port
        /// </summary>
        private class USBDeviceInfo
        {
            public USBDeviceInfo(string deviceID, string pnpDeviceID, string description)
            {
                this.DeviceID = deviceID;
                this.PnpDeviceID = pnpDeviceID;
                this.Description = description;
            }
            public string DeviceID { get; private set; }
            public string PnpDeviceID { get; private set; }
            public string Description { get; private set; }
        }

        /// <summary>
        /// Checks, if a connection is still present at COM or other port
        /// 
        /// Tested on windows 7 x64 device manager / windows registry
        /// </summary>
        /// <param name="comName">name of the device</param>
        /// <returns></returns>
        private static bool IsDeviceConnected(string comName)
        {
            if (comName == null)
                return false;

            Microsoft.Win32.RegistryKey USBKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");

            if (USBKey != null)
            {
                foreach (string s in USBKey.GetValueNames())
                {
                    string value = (string)USBKey.GetValue(s);
                    if (comName.Equals(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static List<string> ComPortNames(String vid, String pid, String expectedLocationPath)
        {
            Regex regex = new Regex(string.Format("^VID_{0}.PID_{1}", vid, pid), RegexOptions.IgnoreCase);
            List<string> comports = new List<string>();


            Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk2 = rk1.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\USB");
            if (rk2 != null)
            {
                foreach (string s3 in rk2.GetSubKeyNames())
                {
                    try
                    {
                        if (regex.Match(s3).Success)
                        {

                            Microsoft.Win32.RegistryKey rk3 = rk2.OpenSubKey(s3);

                            if (rk3 != null)
                            {
                                foreach (string s in rk3.GetSubKeyNames())
                                {
                                    Microsoft.Win32.RegistryKey rk4 = rk3.OpenSubKey(s);
                                    Microsoft.Win32.RegistryKey rk5 = rk4.OpenSubKey("Device Parameters");

                                    if (IsDeviceConnected((string)rk5.GetValue("PortName")))
                                    {
                                        comports.Add((string)rk5.GetValue("PortName"));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return comports;
        }


        /// <summary>
        /// This static method can be used to list all com-port based serial transport object.
        /// 
        /// With this parameter it also checks for vid and pid.
        /// The ones belonging to TORVIMEX devices have to be specified in the header of the torvimex specification.
        /// </summary>
        /// <param name="parameter">the standard serial transport parameter, for buffersize and over values</param>
        /// <param name="pid">the hardware pid of the serial adapter chip</param>
        /// <param name="vid">the hardware vid of the serial adapter chip</param>
        /// <param name="expectedLocationInformation">the serial adapter chip has to be connected with the usb port with a well known path (Windows only)</param>
        /// <returns></returns>
        public static List<ITransport> getIXDOPComs(SerialTransportParameter parameter, ushort pid, ushort vid, string expectedLocationInformation)
        {
            List<ITransport> ret = new List<ITransport>();
            List<string> names = new List<string>();
            try
            {
                foreach (String item in ComPortNames(vid.ToString("X4"), pid.ToString("X4"), expectedLocationInformation))
                {
                    names.Add(item);
                }
            }
            catch (Exception ee)
            {
                throw new InvalidArgumentException("Error listing comports", ee);
            }


            foreach (string name in names.ToArray())
            {
                SerialTransport st = new SerialTransport(new SerialTransportParameter(name, parameter.Baudrate, parameter.DataBits)
                {
                    BufferSize = parameter.BufferSize
                });
                ret.Add(st);
            }


            return ret;
        }

        /// <summary>
        /// This method returns all serial ports with automatic, so the ones also connected to none torvimex hardware devices
        /// </summary>
        /// <param name="parameter">the standard serial transport parameter, for buffersize and over values</param>
        /// <returns></returns>
        public static List<ITransport> getIXDOPComs(SerialTransportParameter parameter)
        {
            List<ITransport> ret = new List<ITransport>();
            foreach (String item in SerialPort.GetPortNames())
            {
                if ((parameter.Port == null) || (item.Equals(parameter.Port)))
                {
                    SerialTransport st = new SerialTransport(new SerialTransportParameter(item, parameter.Baudrate, parameter.DataBits)
                    {
                        BufferSize = parameter.BufferSize
                    });
                    ret.Add(st);
                }
            }



            return ret;
        }

        public SerialTransportParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// This methods enqueues the message for sending with the help ot the send-sequence
        /// </summary>
        /// <param name="message">message to send</param>
        public void Send(byte[] message)
        {
            if (!IsOpen())
            {
                throw new Exception("Serial Port is not open");
            }

            lock (MySends)
            {
                MySends.Enqueue(message);
                System.Threading.Monitor.Pulse(MySends);
            }

        }

        /// <summary>
        /// SendThread Method
        /// </summary>
        private void SendThread()
        {
            byte[] message = null;
            try
            {
                while (!AbortSendTask)
                {
                    if (MySerialPort == null)
                    {
                        throw new InvalidArgumentException("send comport failed, port was disposed earlier: " + ((Parameter == null) ? "" : Parameter.Port));
                    }

                    lock (MySends)
                    {
                        if (MySends.Count > 0)
                        {
                            message = MySends.Dequeue();
                        }
                        else
                        {
                            System.Threading.Monitor.Wait(MySends, 50);
                        }
                    }

                    if (message != null)
                    {
                        int MessageIndex = 0;
                        while (MessageIndex < message.Length)
                        {
                            if (message.Length - MessageIndex > 60)
                            {
                                MySerialPort.Write(message, MessageIndex, 60);
                                MessageIndex += 60;
                            }
                            else
                            {
                                MySerialPort.Write(message, MessageIndex, (message.Length - MessageIndex));
                                MessageIndex += (message.Length - MessageIndex);
                            }
                        }
                        if (this.NewMessage != null)
                        {
                            this.NewMessage(this, new TransportMessageEventArgs(message, true));
                        }
                    }
                    message = null;
                }
            }
            catch (System.Exception)
            {
                try
                {
                    try
                    {
                        MySerialPort.Dispose();
                    }
                    catch (System.Exception)
                    {
                    }
                    MySerialPort = null;
                    if (TransportClosed != null)
                    {
                        TransportClosed(this, new EventArgs());
                    }
                }
                catch (System.Exception)
                {
                }
            }

        }

        /// <summary>
        /// This method receives the next chunk of data or throws an exception, if no connection is open
        /// 
        /// The message buffer is limited by the selected buffer size of the serial  transport parameter
        /// </summary>
        /// <returns>received message or null if no message was received and the TORVIMEX protocol has a timeout</returns>
        public byte[] Receive()
        {
            try
            {
                lock (lockReceive)
                {
                    if (MySerialPort == null)
                    {
                        throw new ConnectionException("Connection must first be opened");
                    }

                    int Anzahl = MySerialPort.BytesToRead;

                    if (Anzahl == 0)
                    {
                        lock (syncObject)
                        {
                            int r = 0;
                            do
                            {
                                r++;
                                Anzahl = MySerialPort.BytesToRead;
                                if (Anzahl == 0)
                                {
                                    System.Threading.Monitor.Wait(syncObject, 20);
                                }
                            } while ((Anzahl == 0) && (r < 15));
                        }
                    }

                    if (Anzahl == 0)
                    {
                        return new byte[0];
                    }

                    lock (lockCloseMethod)
                    {
                        byte[] retour = new byte[Anzahl];
                        int AnzahlReceive = MySerialPort.Read(retour, 0, Anzahl);
                        if (AnzahlReceive == Anzahl)
                        {
                            if (this.NewMessage != null)
                                if (AnzahlReceive > 0)
                                    this.NewMessage(this, new TransportMessageEventArgs(retour, false));
                            return retour;
                        }
                        else
                        {
                            byte[] retourByte = new byte[AnzahlReceive];
                            Array.Copy(retour, 0, retourByte, 0, AnzahlReceive);
                            if (this.NewMessage != null)
                                if (AnzahlReceive > 0)
                                    this.NewMessage(this, new TransportMessageEventArgs(retourByte, false));
                            return retourByte;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method opens and connects the serial port object based on the the serial transport parameter.
        /// 
        /// If an invalid port was selected an exception is thrown.
        /// </summary>
        /// <returns>true</returns>
        public bool Open()
        {
            try
            {
                if (this.IsOpen())
                {
                    return true;
                }

                this.AbortSendTask = false;
                MySerialPort = new SerialPort(parameter.Port);

                if (MySerialPort == null)
                {
                    return false;
                }

                MySerialPort.BaudRate = (int)parameter.Baudrate;
                MySerialPort.DataBits = parameter.DataBits;
                MySerialPort.Handshake = Handshake.None;
                MySerialPort.StopBits = StopBits.One;
                MySerialPort.Parity = Parity.None;

                MySerialPort.DtrEnable = true;
                MySerialPort.RtsEnable = true;

                // Close, if connection is idle for 1 second
                MySerialPort.WriteTimeout = 1000;
                MySerialPort.ReadTimeout = 1000;

                MySerialPort.Open();
                MySerialPort.DiscardInBuffer();

                MySendTask = new Task(SendThread);
                MySendTask.Start();

                return true;
            }
            catch (Exception ee) when (ee is System.UnauthorizedAccessException ||
                ee is System.ArgumentOutOfRangeException ||
                ee is System.ArgumentException ||
                ee is System.IO.IOException ||
                ee is System.InvalidOperationException)
            {
                try
                {
                    if (MySerialPort != null)
                        MySerialPort.Dispose();
                    MySerialPort = null;

                    throw;
                }
                catch (Exception e) when (e is System.UnauthorizedAccessException ||
                    e is System.ArgumentOutOfRangeException ||
                    e is System.ArgumentException ||
                    e is System.IO.IOException ||
                    e is System.InvalidOperationException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This event it probably never raised
        /// </summary>
        /// <param name="sender">sender (this)</param>
        /// <param name="e">ineffectual argument</param>
        private void sport_Disposed(object sender, EventArgs e)
        {
            lock (lockCloseMethod)
            {
                MySerialPort = null;
            }
            this.Close();

        }

        /// <summary>
        /// Returns true, if a serial port object is present.
        /// </summary>
        public bool IsOpen()
        {
            if (MySerialPort == null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        ///  closes and discards the com port and internal task if necessary.
        ///  Postcondition: Port = null
        /// </summary>
        public void Close()
        {
            try
            {
                lock (lockSend)
                {
                    lock (lockReceive)
                    {
                        lock (lockCloseMethod)
                        {
                            lock (syncObject)
                            {
                                if (IsOpen())
                                {
                                    // request the thread to finish the run method
                                    AbortSendTask = true;

                                    //wait for run method has finished
                                    MySendTask.Wait();

                                    if (MySerialPort != null)
                                    {
                                        try
                                        {
                                            MySerialPort.Dispose();
                                        }
                                        catch (System.Exception ee) when (ee is System.UnauthorizedAccessException ||
                                            ee is System.ArgumentOutOfRangeException ||
                                            ee is System.ArgumentException ||
                                            ee is System.IO.IOException ||
                                            ee is System.InvalidOperationException ||
                                            ee is System.Threading.Tasks.TaskCanceledException)
                                        {
                                        }
                                        MySerialPort = null;
                                        if (TransportClosed != null)
                                        {
                                            TransportClosed(this, new EventArgs());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                MySerialPort = null;
                if (TransportClosed != null)
                {
                    TransportClosed(this, new EventArgs());
                }
            }
        }

        public override string ToString()
        {
            if (this.Parameter != null)
            {
                return this.Parameter.Port + ", " + this.Parameter.Baudrate;
            }
            else
            {
                return "No parameter set";
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the port and releases the send task
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the port and releases the send task, if disposing
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
                if (MySendTask != null)
                {
                    try
                    {
                        MySendTask.Dispose();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        #endregion
    }
}
