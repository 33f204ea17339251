namespace TORVIMEX.Core.Messages
{
    /// <summary>
    /// States of the frame parsers in TORVIMEXParser
    /// </summary>
    public enum TORVIMEXStates
    {
        STARTCHARACTER,
        SUPPORT_STRING,
        U_STRINGSEPERATOR,
        U_SUCCESSMESSAGEOR,
        U_MESSAGE_MESSAGELIST,
        S_STRINGSEPERATOR,
        S_SUPPORT_SUBSCRIPTIONNOTE,
        S_DESCRIPTION_STRINGSEPERATOR,
        PH_STRINGSEPERATOR,
        PH_SUPPORT_PHASENOTE,
        ER_STRINGSEPERATOR,
        ER_SIGNALVALUE_STRINGSEPERATOR,
        E_SUPPORT_NOTIFICATION,
        E_TIMESTAMP_STRINGSEPERATOR,
        E_NOTIFICATION,
        Q_FIRSTSTRINGSEPERATOR,
        Q_SUCCESSMESSAGEOR,
        Q_TIMESTAMPAND_MESSAGELIST,
        R_A_FAILURE_OR_R_STATUS,
        R_FAILURE_STRINGSEPERATOR,
        R_MESSAGESTYPESUCCESS_STRINGSEPERATOR,
        AC_STRINGSEPERATOR,
        AC_SUCCESSMESSAGEOR,
        I_STRING1,
        IO_CONTENT_STRINGSEPERATOR,
        O_STRING1,
        D_M_OR_S,
        D_MESSAGE__ELEMENTS,
        D_SERVICE_STATUS,
        D_CONNECTION_STATUS,
        D_MESSAGE_MESSAGELIST,
        D_MESSAGE_TIMESTAMP,
        D_SERVICE_DESCRIPTION,
        D_SERVICE_TIMESTAMP,
    }

    /// <summary>
    /// States of parseMessageEnd; a frame is complete once TIMESTAMP_STRINGSEPERATOR (3) is reached
    /// </summary>
    public enum MESSAGEENDSTATES
    {
        SUPPORT_STRING = 0,
        ELEMENTNOTE = 1,
        MSGEND_TIMESTAMP = 2,
        TIMESTAMP_STRINGSEPERATOR = 3,
    }

    /// <summary>
    /// States of parseFailure (*F0:code*F1:text)
    /// </summary>
    public enum FAILURESTATES
    {
        STARTCHARACTER,
        ONENUMBERAFTER,
        STRINGSEPERATOR,
        ERRORCODE_SIGNALEND,
        ERROR,
        STRING1,
        STRING_COLON,
        REASON_SIGNALEND,
        STRINGSIGNALEND,
    }

    /// <summary>
    /// Reserved letters that open a protocol element, each valued with its own char code
    /// </summary>
    public enum KnownUpperChars
    {
        A = 'A',
        C = 'C',
        D = 'D',
        E = 'E',
        F = 'F',
        I = 'I',
        O = 'O',
        P = 'P',
        Q = 'Q',
        R = 'R',
        S = 'S',
        U = 'U',
        V = 'V',
        X = 'X',
        Y = 'Y',
        Z = 'Z',
    }
}
