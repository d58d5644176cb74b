/*
 * Answers two simple questions through GetReader: whether a usable secure element is attached and
 * which reader it sits in. Both return plain values rather than a ServiceResponse.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEMonitorService : SEBaseService
    {
        public SEMonitorService(ILogger<SEMonitorService> logger)
            : base(logger)
        {
        }

        public async Task<bool> IsSEAvailable()
        {
            try
            {
                var readerResponse = await GetReader();
                // This is true only when some candidate reader's card answered the select command
                // with SW1 0x90.
                return readerResponse.IsCardValid;
            }
            catch (Exception ex)
            {
                var message = "Unable to get check SE";
                _logger.LogError(ex, message);
            }

            // Reached only when GetReader throws, which is rare because GetReader logs most errors
            // itself.
            return false;
        }

        public async Task<string> GetSEReaderName()
        {
            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    // This is the reader this instance's GetReader last connected to.
                    return _reader.ReaderName;
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to get check SE";
                _logger.LogError(ex, message);
            }

            return null;
        }
    }
}
