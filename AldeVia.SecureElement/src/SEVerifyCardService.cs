/*
 * Reports the card's state for display as one message type, checked in order: reader, card
 * presence, card validity, then whether audit storage is full. The response starts as
 * NoReaderFound, so that value stands when no reader is found. Any exception is logged and turns
 * the response into Error.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.SecureElement.Models;
using System;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEVerifyCardService : SEBaseService
    {
        private readonly SEAmountStatusService _amountStatusService;

        public SEVerifyCardService(ILogger<SEVerifyCardService> logger, SEAmountStatusService amountStatusService)
            : base(logger)
        {
            _amountStatusService = amountStatusService;
        }

        public async Task<VerifyCardResponse> Verify()
        {
            var response = new VerifyCardResponse { MessageType = MessageType.NoReaderFound };

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Reader != null)
                {
                    // The reader name is filled in whenever a reader exists, even when the card is
                    // missing or invalid.
                    response.ReaderName = _reader.ReaderName;

                    if (!readerResponse.IsCardPresent)
                    {
                        response.MessageType = MessageType.NoCardFound;
                    }
                    else if (!readerResponse.IsCardValid)
                    {
                        response.MessageType = MessageType.CardIsInvalid;
                    }
                    else
                    {
                        var amountStatusResponse = await _amountStatusService.IsAudtRequired();
                        // AuditStorageFull is chosen when the amount status call succeeded and Sum
                        // has reached Limit, for example Sum 1000 with Limit 1000; a failed call
                        // falls through to PinRequired.
                        response.MessageType = amountStatusResponse.Success && amountStatusResponse.Data.Sum >= amountStatusResponse.Data.Limit
                            ? MessageType.AuditStorageFull
                            : MessageType.PinRequired;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to verify SE");
                response.MessageType = MessageType.Error;
            }

            return response;
        }
    }
}
