// Stand-in virtual TaxCore secure element (APDU handling of the applet),
// used on machines without a smart-card reader.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PCSC.Virtual
{
    internal sealed class VirtualApplet
    {
        private static readonly byte[] Aid = [0xA0, 0x00, 0x00, 0x07, 0x48, 0x46, 0x4A, 0x49, 0x2D, 0x54, 0x61, 0x78, 0x43, 0x6F, 0x72, 0x65];
        private const int HeaderLength = 57, ArpHeaderLength = 35, SignatureLength = 256;

        private readonly CardConnection _connection;
        private readonly CardSettings _settings;
        private readonly CardState _state;
        private readonly RSA _rsa;

        public VirtualApplet(CardConnection connection, CardSettings settings, CardState state, RSA rsa)
        {
            _connection = connection;
            _settings = settings;
            _state = state;
            _rsa = rsa;
        }

        public byte[] Process(byte[] apdu)
        {
            if (apdu == null || apdu.Length < 4) return Sw(0x6700);
            if (!_settings.CardValid) return Sw(0x6A82);
            byte cla = apdu[0], ins = apdu[1];
            var data = ParseData(apdu);
            int length = data?.Length ?? -1;

            if (cla == 0x00 && ins == 0xA4)
            {
                if (data == null) return Sw(0x6700);
                if (apdu[2] != 0x04 || apdu[3] != 0x00 || !data.SequenceEqual(Aid)) return Sw(0x6A82);
                _connection.Selected = true;
                return Sw(0x9000);
            }
            if (cla != 0x88) return Sw(0x6E00);
            if (!_connection.Selected) return Sw(0x6985);

            switch (ins)
            {
                case 0x04: return length != 0 ? Sw(0x6700) : Sw(0x9000, Convert.FromBase64String(_state.Certificate));
                case 0x07: return length != 0 ? Sw(0x6700) : Sw(0x9000, PublicKey());
                case 0x09: return length != 0 ? Sw(0x6700) : Sw(0x9000, [.. Be(3, 4), .. Be(2, 4), .. Be(1, 4)]);
                case 0x11: return length != 4 ? Sw(0x6700) : VerifyPin(data);
                case 0x13: return SignInvoice(data);
                case 0x14: return length != 0 ? Sw(0x6700) : Sw(0x9000, Amounts());
                case 0x20: return length != ArpHeaderLength + SignatureLength ? Sw(0x6700) : EndAudit(data);
                case 0x21: return length != 0 ? Sw(0x6700) : StartAudit();
                case 0x40: return ForwardDirective(data);
                default: return Sw(0x6D00);
            }
        }

        // Returns the command data (empty when there is none) or null when the APDU is malformed.
        private static byte[] ParseData(byte[] a)
        {
            int n = a.Length;
            if (n == 4 || n == 5) return [];
            if (a[4] != 0) return n == 5 + a[4] || n == 6 + a[4] ? a[5..(5 + a[4])] : null;
            if (n == 7) return [];
            if (n < 7) return null;
            int lc = a[5] << 8 | a[6];
            return lc > 0 && (n == 7 + lc || n == 9 + lc) ? a[7..(7 + lc)] : null;
        }

        private byte[] PublicKey()
        {
            var p = _rsa.ExportParameters(false);
            return [.. Pad(p.Modulus, 256), .. Pad(p.Exponent, 3)];
        }

        private byte[] VerifyPin(byte[] data)
        {
            if (_state.PinTriesLeft <= 0) return Sw(0x6983);
            var expected = (_settings.Pin ?? "").Select(c => (byte)(c - '0'));
            if (data.SequenceEqual(expected))
            {
                _state.PinTriesLeft = 3;
                _connection.PinVerified = true;
                VirtualCard.SaveState(_state);
                return Sw(0x9000);
            }
            _connection.PinVerified = false;
            _state.PinTriesLeft--;
            VirtualCard.SaveState(_state);
            return _state.PinTriesLeft == 0 ? Sw(0x6983) : Sw(0x63C0 + _state.PinTriesLeft);
        }

        private byte[] SignInvoice(byte[] data)
        {
            if (!_connection.PinVerified) return Sw(0x6982);
            if (data == null || data.Length <= HeaderLength || data.Length != HeaderLength + 1 + 12 * data[HeaderLength]) return Sw(0x6700);
            if (_state.Sum >= _state.Limit) return Sw(0x6985);
            byte transactionType = data[49];
            if (transactionType > 1) return Sw(0x6A80);

            var header = data[..HeaderLength];
            uint counter = transactionType == 0 ? ++_state.SaleCounter : ++_state.RefundCounter;
            _state.TotalCounter++;
            _state.Sum += FromBe(data.AsSpan(50, 7));
            VirtualCard.SaveState(_state);

            byte[] counters = [.. Be(counter, 4), .. Be(_state.TotalCounter, 4)];
            // The internal data is RSA-OAEP encrypted with the virtual card's own key, whereas a
            // real secure element encrypts it for the tax authority's public key.
            byte[] body = [.. header, .. counters, .. _rsa.Encrypt([.. header, .. counters], RSAEncryptionPadding.OaepSHA1)];
            return Sw(0x9000, [.. body, .. Sign(body)]);
        }

        private byte[] StartAudit()
        {
            var uid = new byte[8];
            Encoding.ASCII.GetBytes((_settings.Uid ?? "").PadRight(8, '\0')[..8]).CopyTo(uid, 0);
            byte[] header = [.. uid, .. Be(_state.TotalCounter, 4), .. Be(_state.Sum, 7), .. RandomNumberGenerator.GetBytes(16)];
            _state.LastArpHeader = Convert.ToBase64String(header);
            VirtualCard.SaveState(_state);
            return Sw(0x9000, [.. header, .. Sign(header)]);
        }

        private byte[] EndAudit(byte[] proof)
        {
            var header = proof[..ArpHeaderLength];
            bool valid = _state.LastArpHeader != null
                && header.SequenceEqual(Convert.FromBase64String(_state.LastArpHeader))
                && _rsa.VerifyData(Encoding.ASCII.GetBytes("POA").Concat(header).ToArray(), proof[ArpHeaderLength..], HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            if (!valid) return Sw(0x6A80);
            _state.Sum = 0;
            _state.LastArpHeader = null;
            VirtualCard.SaveState(_state);
            return Sw(0x9000);
        }

        private byte[] ForwardDirective(byte[] data)
        {
            if (data == null || data.Length != 8 || data[0] != 0x01) return Sw(0x6A80);
            _state.Limit = FromBe(data.AsSpan(1, 7));
            VirtualCard.SaveState(_state);
            return Sw(0x9000, Amounts());
        }

        private byte[] Amounts() => [.. Be(_state.Sum, 7), .. Be(_state.Limit, 7)];

        private byte[] Sign(byte[] data) => _rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        private static byte[] Sw(int sw, byte[] data = null) => [.. data ?? [], (byte)(sw >> 8), (byte)sw];

        private static byte[] Be(ulong value, int length)
        {
            var bytes = new byte[length];
            for (int i = length - 1; i >= 0; i--, value >>= 8) bytes[i] = (byte)value;
            return bytes;
        }

        private static ulong FromBe(ReadOnlySpan<byte> bytes)
        {
            ulong value = 0;
            foreach (var b in bytes) value = value << 8 | b;
            return value;
        }

        private static byte[] Pad(byte[] bytes, int length) => bytes.Length >= length ? bytes[^length..] : [.. new byte[length - bytes.Length], .. bytes];
    }
}
