// Stand-in for the PC/SC smart-card library, used on machines without a smart-card reader.
using System;

namespace PCSC.Exceptions
{
    public class PCSCException : Exception
    {
        public PCSCException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class NoServiceException : PCSCException
    {
        public NoServiceException() : base("The smart card resource manager is not running.") { }
    }

    public class RemovedCardException : PCSCException
    {
        public RemovedCardException() : base("The smart card has been removed.") { }
    }

    public class NoReadersAvailableException : PCSCException
    {
        public NoReadersAvailableException() : base("No smart card reader is available.") { }
    }
}
