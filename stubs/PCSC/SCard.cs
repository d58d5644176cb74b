// Stand-in for the PC/SC smart-card library, used on machines without a smart-card reader.
using PCSC.Virtual;
using System;

namespace PCSC
{
    public enum SCardScope { User = 0, Terminal = 1, System = 2 }

    public enum SCardShareMode { Exclusive = 1, Shared = 2, Direct = 3 }

    public enum SCardProtocol { Unset = 0, T0 = 1, T1 = 2, Raw = 4, Any = 3 }

    public interface ISCardContext : IDisposable
    {
        string[] GetReaders();
    }

    public class ContextFactory
    {
        public static ContextFactory Instance { get; } = new ContextFactory();

        /// <summary>
        /// Scope is ignored here; the library opens a PC/SC context with it.
        /// </summary>
        public ISCardContext Establish(SCardScope scope) => new VirtualContext();

        private sealed class VirtualContext : ISCardContext
        {
            public string[] GetReaders() => VirtualCard.LoadSettings().ReaderPresent ? [VirtualCard.ReaderName] : [];

            public void Dispose() { }
        }
    }
}
