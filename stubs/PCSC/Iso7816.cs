// Stand-in for the PC/SC smart-card library, used on machines without a smart-card reader.
using PCSC.Exceptions;
using PCSC.Virtual;
using System;
using System.Linq;

namespace PCSC.Iso7816
{
    public enum IsoCase { Case1, Case2Short, Case3Short, Case4Short, Case2Extended, Case3Extended, Case4Extended }

    public enum InstructionCode : byte { SelectFile = 0xA4 }

    public class CommandApdu
    {
        public CommandApdu(IsoCase isoCase, SCardProtocol protocol)
        {
            Case = isoCase;
            Protocol = protocol;
        }

        public IsoCase Case { get; }
        public SCardProtocol Protocol { get; }
        public byte CLA { get; set; }
        public byte INS { get; set; }
        public InstructionCode Instruction { get => (InstructionCode)INS; set => INS = (byte)value; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public byte[] Data { get; set; }
        public int Le { get; set; }

        public byte[] ToArray()
        {
            var data = Data ?? [];
            bool hasData = Case is IsoCase.Case3Short or IsoCase.Case4Short or IsoCase.Case3Extended or IsoCase.Case4Extended;
            bool extended = Case is IsoCase.Case2Extended or IsoCase.Case3Extended or IsoCase.Case4Extended;
            if (hasData != data.Length > 0 || data.Length > (extended ? 0xFFFF : 0xFF) || Le < 0 || Le > (extended ? 0x10000 : 0x100))
                throw new InvalidOperationException($"Data or Le do not fit {Case}.");
            byte[] header = [CLA, INS, P1, P2];
            byte[] lc = extended ? [0, (byte)(data.Length >> 8), (byte)data.Length] : [(byte)data.Length];
            byte[] le = extended ? [(byte)(Le >> 8), (byte)Le] : [(byte)Le];
            return Case switch
            {
                IsoCase.Case1 => header,
                IsoCase.Case2Short => [.. header, .. le],
                IsoCase.Case3Short or IsoCase.Case3Extended => [.. header, .. lc, .. data],
                IsoCase.Case4Short => [.. header, .. lc, .. data, .. le],
                IsoCase.Case2Extended => [.. header, 0, .. le],
                _ => [.. header, .. lc, .. data, .. le],
            };
        }
    }

    public class Response
    {
        private readonly byte[] _data;

        public Response(byte[] responseApdu)
        {
            if (responseApdu == null || responseApdu.Length < 2)
                throw new ArgumentException("A response APDU needs at least SW1 and SW2.", nameof(responseApdu));
            _data = responseApdu[..^2];
            SW1 = responseApdu[^2];
            SW2 = responseApdu[^1];
        }

        public byte SW1 { get; }
        public byte SW2 { get; }

        public byte[] GetData() => (byte[])_data.Clone();
    }

    public class IsoReader : IDisposable
    {
        private readonly ISCardContext _context;
        private readonly bool _releaseContextOnDispose;
        private CardConnection _connection;

        public IsoReader(ISCardContext context, bool releaseContextOnDispose)
        {
            _context = context;
            _releaseContextOnDispose = releaseContextOnDispose;
        }

        public string ReaderName { get; private set; }
        public SCardProtocol ActiveProtocol { get; private set; }

        public void Connect(string readerName, SCardShareMode mode, SCardProtocol protocol)
        {
            if (!_context.GetReaders().Contains(readerName))
                throw new PCSCException($"Unknown smart card reader '{readerName}'.");
            // Unlike the real IsoReader, which connects to the named reader with the requested
            // share mode and protocol, this stub ignores both. It talks to a virtual card and
            // always reports T1 as the active protocol.
            _connection = VirtualCard.Connect();
            ReaderName = readerName;
            ActiveProtocol = SCardProtocol.T1;
        }

        public Response Transmit(CommandApdu command)
        {
            if (_connection == null)
                throw new PCSCException("The reader is not connected.");
            return new Response(VirtualCard.Transmit(_connection, command.ToArray()));
        }

        public void Dispose()
        {
            // The real reader disconnects from the card here; this stub only drops its virtual
            // connection.
            _connection = null;
            ActiveProtocol = SCardProtocol.Unset;
            if (_releaseContextOnDispose) _context.Dispose();
        }
    }
}
