namespace Libraries.UI.Framework
{
    /// <summary>
    /// Results of the file and mail operations of the model services.
    /// </summary>
    public enum RETURN_VALUE
    {
        SUCCESS,
        FAIL,
        FILE_NOT_FOUND,
        CONNECTION_TIMEOUT,
        AUTHENTICATION_FAIL,
        COMMAND_ERROR,
        PROTOCOL_ERROR,
        GMAIL_INITIALIZATION_FAIL,
        GMAIL_OPERATION_CANCELLED
    }
}
