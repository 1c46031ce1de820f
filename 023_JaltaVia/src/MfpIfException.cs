using System;

namespace JaltaVia
{
    /// <summary>
    /// Carries a FaultCode and whether the same call may simply be repeated. This wrapper raises
    /// network and device-busy faults as retryable, and argument, data and file faults as not
    /// retryable.
    /// </summary>
    public class MfpIfException : Exception
    {
        private FaultCode _code = FaultCode.Unknown;
        private bool _autoRetry;

        public MfpIfException(FaultCode code, bool autoretry, string message)
            : base(message)
        {
            _code = code;
            _autoRetry = autoretry;
        }
        public MfpIfException(FaultCode code, bool autoretry, string message, Exception innerException)
            : base(message, innerException)
        {
            _code = code;
            _autoRetry = autoretry;
        }

        /// <summary>
        /// Return an error code that represents a type of exception.
        /// </summary>
        public FaultCode Code
        {
            get { return _code; }
        }
        /// <summary>
        /// Indicates whether or not the exception could be automatically retried.
        /// </summary>
        public bool AutoRetry
        {
            get { return _autoRetry; }
        }
    }
}
