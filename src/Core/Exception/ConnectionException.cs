using System;

namespace TORVIMEX.Core.Exception
{
	/// <summary>
	/// Class that expand the exceptions so they can hold error codes
	/// </summary>
	[Serializable]
	public class ConnectionException : System.Exception
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public ConnectionException(): base()
		{
			MyErrorCode = ErrorCodes.Unknown;
		}

		/// <summary>
		/// Constructor with error message and error code parameters
		/// </summary>
		public ConnectionException(ErrorCodes errorCode, string message): base(message)
		{
			MyErrorCode = errorCode;
		}

		/// <summary>
		/// Constructor with error message, error code and an inner exception parameter
		/// </summary>
		public ConnectionException(ErrorCodes errorCode, string message, System.Exception innerException): base(message, innerException)
		{
			MyErrorCode = errorCode;
		}

		/// <summary>
		/// Constructor with error message parameter
		/// </summary>
		public ConnectionException(string message): base(message)
		{
			MyErrorCode = ErrorCodes.Unknown;
		}

		/// <summary>
		/// Constructor with error message and an inner exception parameter
		/// </summary>
		public ConnectionException(string message, System.Exception innerException): base(message, innerException)
		{
			MyErrorCode = ErrorCodes.Unknown;
		}


		#endregion

		#region Properties

		/// <summary>
		/// The error code to describe this error better.
		/// </summary>
		public ErrorCodes ErrorCode
		{
			get
			{
				return MyErrorCode;
			}
		}

		#endregion

		#region Members

		///<summary>
		///Contains ErrorCodes
		///</summary>
		private ErrorCodes MyErrorCode;
		
		///<summary>
		///ErrorCodes
		///</summary>
		//EXPORTCLASS
		public enum ErrorCodes:int
		{
			///<summary>
			///Unknown Error
			///</summary>
			Unknown                                  = 0, 
			///<summary>
			///Object disposed
			///</summary>
			ObjectDisposed                           = 1,
			///<summary>
			///Timeout occured
			///</summary>
			ConnectionTimeoutOccured = 133
		}
		#endregion


		#region Public methods

		/// <summary>
		/// String representation of this object
		/// </summary>
		public override string ToString()
		{
			return base.ToString() + ", error code: '" + ErrorCode + "'";
		}

		/// <summary>
		/// Message
		/// </summary>
		public override string Message
		{
			get
			{
				return base.Message + ", error code: '" + ErrorCode + "'";
			}
		}



		///<summary>
		///GetObjectData
		///</summary>
		///<param name="info"></param>
		///<param name="context"></param>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		#endregion
	}
}
