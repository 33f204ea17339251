using System;

namespace TORVIMEX.Core.Exception
{
    public enum ErrorCodeEnum
    {
        /// <summary>
        /// XML-Beschreibung
        /// </summary>
        DescriptionParsingError = 700,    
        /// <summary>
        /// Fehler auf Transportebene (ITransport)
        /// </summary>
        DetectedTransportError = 950,     
        ///<summary>
        /// Fehler im empfangenen String
        /// </summary>
        MessageStringError = 951,     
        ///<summary>
        /// Interner Fehler in TORVIMEXTransport
        /// </summary>
        InternalError = 955,             
        ///<summary>
        /// Otherwise invalid Index
        /// </summary>
        WrongMessageType = 966,                          
        ///<summary>
        /// An index has a nonexistent value
        /// </summary>
        WrongIndex = 967,  
        ///<summary>
        /// A device error occured, detalis are send in reply message
        /// </summary>
        DeviceError = 968,                

        /// <summary>
        /// Unknown Error
        /// </summary>
        Unknown = 444
    }
}
