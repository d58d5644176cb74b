/*
 * Base class for the secure element services: it finds a PC/SC reader, connects to a card that
 * answers a select-application command, and sends command APDUs to it. Subclasses call GetReader
 * first, which sets the protected _reader, and only then build commands and call RunApdu, because
 * the builders read _reader.ActiveProtocol. Two static semaphores serialize reader discovery and
 * APDU transmission across all instances, while each instance owns its own context and reader. It
 * also converts amounts, counters and PIN digits to and from the byte layouts the card uses.
 */
using Microsoft.Extensions.Logging;
using AldeVia.SecureElement.Models;
using PCSC;
using PCSC.Iso7816;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public abstract class SEBaseService : IDisposable
    {
        protected ILogger _logger;

        /// <summary>
        /// This is static, so only one APDU at a time is transmitted across every service instance
        /// in the process.
        /// </summary>
        private static readonly SemaphoreSlim _semaphoreApdu = new SemaphoreSlim(1);
        /// <summary>
        /// Also static, so only one GetReader runs at a time process-wide. Each call disposes and
        /// re-establishes this instance's context and may rewrite the readers file.
        /// </summary>
        private static readonly SemaphoreSlim _semaphoreReader = new SemaphoreSlim(1);
        /// <summary>
        /// This is null until GetReader finds at least one candidate reader, and each such call
        /// replaces it with a new IsoReader.
        /// </summary>
        protected IsoReader _reader;
        private ISCardContext _context;

        public SEBaseService(
            ILogger logger
            )
        {
            _logger = logger;
        }

        protected async Task<ReaderResponse> GetReader()
        {
            await _semaphoreReader.WaitAsync();
            var response = new ReaderResponse();
            try
            {
                var contextFactory = ContextFactory.Instance;
                // The context from this instance's previous call is disposed before a new one is
                // established, so repeated calls do not leave contexts open.
                _context?.Dispose();
                _context = contextFactory.Establish(SCardScope.System);
                var szReaders = _context.GetReaders();

                // Exclude Windows Hello virtual readers
                IEnumerable<string> orderedReaders = szReaders.Where(x => !x.ToLower().Contains("windows hello"));

                if (orderedReaders != null && orderedReaders.Any())
                {
                    WriteReadersFoundFile(orderedReaders);
                }   

                // When this optional file holds an integer, only the reader at that zero-based
                // index in the filtered list is tried. An index past the end leaves no reader; for
                // example, index 2 with two readers. Content that does not parse as an integer is
                // ignored.
                var readerIndexFile = "ReaderSettings\\ReaderIndex.txt";

                int index;
                if (File.Exists(readerIndexFile) && int.TryParse(File.ReadAllText(readerIndexFile), out index))
                {
                    if (index < orderedReaders.Count())
                    {
                        orderedReaders = new List<string> { orderedReaders.ElementAt(index) };
                    }
                    else
                    {
                        orderedReaders = null;
                    }
                }

                // The list is narrowed further to names equal to the trimmed file content,
                // ignoring case. If an out-of-range index already set the list to null, it stays
                // null.
                var readerNameFile = "ReaderSettings\\ReaderName.txt";
                if (File.Exists(readerNameFile))
                {
                    var readerName = File.ReadAllText(readerNameFile).Trim();
                    orderedReaders = orderedReaders?.Where(x => string.Compare(x, readerName, true) == 0);
                }

                if (orderedReaders != null && orderedReaders.Any())
                {
                    // With no candidate left, Reader, IsCardPresent and IsCardValid keep their
                    // defaults.
                    _reader = new IsoReader(_context, false);
                    response.Reader = _reader;

                    // try to find the card that can perform the selected to check if the card is valid
                    foreach (var readerName in orderedReaders)
                    {
                        // Errors from one reader stay in that iteration. RemovedCardException
                        // marks the card absent, any other exception is ignored, and the loop
                        // moves on to the next reader.
                        try
                        {
                            _reader.Connect(readerName, SCardShareMode.Shared, SCardProtocol.Any);
                            var selectAppResponse = await RunApdu(GetSelectAppBytes());

                            // This is set once any card answers, even with a failing status, so a
                            // present but wrong card gives IsCardPresent true and IsCardValid
                            // false. A later reader throwing RemovedCardException resets it to
                            // false.
                            response.IsCardPresent = true;

                            if (selectAppResponse.SW1 == 0x90)
                            {
                                response.IsCardValid = true;

                                // The loop stops at the first card answering 0x90, which leaves
                                // _reader connected to that card for the subclass's next RunApdu.
                                break;
                            }
                        }
                        catch (PCSC.Exceptions.RemovedCardException)
                        {
                            response.IsCardPresent = false;
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
            catch(PCSC.Exceptions.NoServiceException ex)
            {
                // This and the following catches only log. The response returns with whatever
                // flags were set before the failure.
                _logger.LogError(ex, "Get reader missing permission for Smart Card Service");
            }
            catch (PCSC.Exceptions.RemovedCardException ex)
            {
                _logger.LogError(ex, "Get reader");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Get reader");
            }
            finally
            {
                // Released in finally so that a failure cannot leave later GetReader calls
                // waiting.
                _semaphoreReader.Release();
            }

            return response;
        }

        private void WriteReadersFoundFile(IEnumerable<string> szReaders)
        {
            try
            {
                // The path is relative, so the file is written to the process working directory
                // and overwritten on every call. A failure to write is only logged.
                File.WriteAllText("ReadersFound.txt", string.Join(Environment.NewLine, szReaders));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to write ReadersFound.txt");
            }
        }

        public void Dispose()
        {
            // Only the PC/SC context is disposed here.
            if (_context != null) _context.Dispose();
        }

        /// <summary>
        /// Select by name (P1 0x04) with the application identifier below. GetReader treats a 0x90
        /// reply to this command as a valid card.
        /// </summary>
        protected CommandApdu GetSelectAppBytes()
        {
            return new CommandApdu(IsoCase.Case4Short, _reader.ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.SelectFile,
                P1 = 0x04,
                P2 = 0x00,
                Data = new byte[] {
                0xa0,
                0x00,
                0x00,
                0x07,
                0x48,
                0x46,
                0x4a,
                0x49,
                0x2d,
                0x54,
                0x61,
                0x78,
                0x43,
                0x6f,
                0x72,
                0x65,
                }
            };
        }

        /// <summary>
        /// The PIN goes as one byte per decimal digit, built by GetIntArray.
        /// </summary>
        protected CommandApdu PINVerify(int pin)
        {
            return new CommandApdu(IsoCase.Case3Short, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x11,
                P1 = 0x04,
                P2 = 0x00,
                Data = GetIntArray(pin),
            };
        }

        /// <summary>
        /// The checks run in order, so SW2 matters only for the 0x69 case. Any SW1 of 0x63 counts
        /// as an incorrect PIN, whatever SW2 is.
        /// </summary>
        protected AldeVia.Models.Response.StatusCode GetPinStatus(Response response)
        {
            if (response.SW1 == 0x90) return AldeVia.Models.Response.StatusCode.PinIsCorrect;
            if (response.SW1 == 0x63) return AldeVia.Models.Response.StatusCode.PinIsIncorrect;
            if (response.SW1 == 0x69 && response.SW2 == 0x83) return AldeVia.Models.Response.StatusCode.CardIsLocked;
            return AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement;
        }

        /// <summary>
        /// The transmit itself is synchronous; only the wait for the semaphore is asynchronous. It
        /// requires a connected _reader.
        /// </summary>
        protected async Task<Response> RunApdu(CommandApdu command)
        {
            await _semaphoreApdu.WaitAsync();

            try
            {
                return _reader.Transmit(command);
            }
            finally
            {
                _semaphoreApdu.Release();
            }
        }

        protected byte[] ConvertUInt64To8ByteBigEndianArray(ulong counter)
        {
            // BitConverter writes in host order, so on a little-endian host reversing gives
            // big-endian. For example, 1 becomes 00 00 00 00 00 00 00 01.
            return BitConverter.GetBytes(counter).Reverse().ToArray();
        }

        protected byte[] ConvertAmountToUInt64_7ByteBigEndianArray(decimal amount)
        {
            // The amount is rounded to 4 decimals and scaled by 10 000 to an integer. The top byte
            // of the 8-byte big-endian form is then dropped, leaving 7 bytes. For example, 1.23456
            // rounds to 1.2346, scales to 12346 (0x303A) and encodes as 00 00 00 00 00 30 3A. Only
            // scaled values below 2^56 keep every bit.
            return BitConverter.GetBytes((ulong)(HalfRoundUp4(amount) * 10_000)).Reverse().Skip(1).Take(7).ToArray();
        }

        protected ulong AmountFrom7ByteBigEndianArray(IEnumerable<byte> byteArray)
        {
            // The input is copied, so the caller's sequence is left unchanged. A zero byte is
            // prepended to reach 8 bytes, and the result is reversed into little-endian for
            // BitConverter, so 00 00 00 00 00 30 3A gives 12346. Fewer than 7 input bytes make
            // ToUInt64 throw.
            var copyArray = byteArray.ToList();

            copyArray.Insert(0, 0);
            copyArray.Reverse();

            return BitConverter.ToUInt64(copyArray.ToArray());
        }

        protected decimal HalfRoundUp4(decimal value)
        {
            // Midpoints round away from zero: 0.00005 becomes 0.0001 and -0.00005 becomes -0.0001.
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }

        protected byte[] GetIntArray(int num)
        {
            // The number is zero-padded to at least four digits, and each digit's value becomes
            // one byte, not its ASCII code: 42 gives 00 00 04 02. A five-digit number gives five
            // bytes, and a negative number makes Convert.ToByte throw on the '-' sign.
            var strNum = num.ToString().PadLeft(4, '0');
            var arr = new List<byte>();
            foreach (var chr in strNum)
            {
                arr.Add(Convert.ToByte(chr.ToString()));
            }
            return arr.ToArray();
        }
    }
}
