/*
 * Holds constant fragments for log text: start and end markers, a size label, a return-code label
 * and a response prefix.
 */
namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// ログで使われる文字列
    /// </summary>
    public static class DCOSDK_LogStr
    {
        public const string START = ":START";

        public const string START_SIZE = ":Start, Size is ";

        public const string END = ":END";

        public const string END_R = ":END,  retCode = ";

        public const string RESPONSE = "response:";
    }
    
}
