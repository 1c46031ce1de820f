namespace JaltaVia
{
    /// <summary>
    /// The kind of failure an MfpIfException reports.
    /// </summary>
    public enum FaultCode
    {
        Unknown,
        InvalidArgument,
        NotAvailable,
        NetworkError,
        FileSystemError,
        InvalidData,
    }
}
