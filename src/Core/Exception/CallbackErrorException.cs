using System;
using TORVIMEX.Core;

namespace TORVIMEX.Core.Exception
{
    /// <summary>
    /// A error occured during the action/event callback
    /// </summary>
    [Serializable]
    public class CallbackErrorException : System.Exception
    {
        private int errorCode;
        private string errorMessage;
        
        /// <summary>
        /// Get or set the error code in custom defined error code range (444)
        /// </summary>
        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
        
        /// <summary>
        /// Get or set the error message
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }


        /// <summary>
        /// Constructor of action- and query exception
        /// </summary>
        public CallbackErrorException()
            : base()
        {
            errorCode = 444;
            ErrorMessage = "";
        }

        /// <summary>
        /// Constructor of action- and query exception
        /// </summary>
        /// <param name="message">the error message</param>
        public CallbackErrorException(string message)
            : base(message)
        {
            errorCode = 444;
            ErrorMessage = message;
        }

        /// <summary>
        /// Constructor of action- and query exception
        /// </summary>
        /// <param name="message">the error message</param>
        /// <param name="e">the inner exception</param>
        public CallbackErrorException(string message, System.Exception e)
            : base(message, e)
        {
            errorCode = 444;
            ErrorMessage = message;
        }

        /// <summary>
        /// Constructor of action- and query exception. It takes a custem error code.
        /// </summary>
        /// <param name="errorCode">custom error code in range 444</param>
        /// <param name="errorMessage">message to describe this error</param>
        public CallbackErrorException(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            if (errorMessage == null)
                ErrorMessage = "";
            else
                ErrorMessage = errorMessage;
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
