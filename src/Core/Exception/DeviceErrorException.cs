/*
 * Carries an integer error code reported by a device alongside the usual error code and
 * description. Constructors that take a device error store it; the string-only ones leave
 * DeviceErrorCode at 0. Because it is a TORVIMEXException, handlers for that type also catch it.
 */
using System;
using System.Runtime.Serialization;

namespace TORVIMEX.Core.Exception
{
    [Serializable]
    public class DeviceErrorException : TORVIMEXException
    {
        private int deviceErrorCode;

        public int DeviceErrorCode
        {
            get
            {
                return this.deviceErrorCode;
            }
            set
            {
                this.deviceErrorCode = value;
            }
        }

        public DeviceErrorException(int deviceError, TORVIMEXErrorCode code)
          : base(code)
        {
            this.DeviceErrorCode = deviceError;
        }

        public DeviceErrorException(int deviceError, ErrorCodeEnum errorCode, string description)
          : base(errorCode, description)
        {
            this.DeviceErrorCode = deviceError;
        }

        public DeviceErrorException(string s, System.Exception e)
          : base(s, e)
        {
        }

        public DeviceErrorException(string error)
          : base(error)
        {
        }

        public DeviceErrorException()
        {
            this.DeviceErrorCode = 0;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
