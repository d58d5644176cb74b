using Microsoft.AspNetCore.SignalR;
using AldeVia.Models.EF;
using AldeVia.Models.Interfaces;

namespace AldeVia.Services
{
    public class MessageHub : Hub<IMessageClient>
    {
        private readonly SecureElementService _secureElementService;

        public MessageHub(SecureElementService secureElementService)
        {
            _secureElementService = secureElementService;
        }

        /// <summary>
        /// Tells a client that connects the card's state, which the other messages tell only when it changes.
        /// </summary>
        public override async Task OnConnectedAsync()
        {
            await Clients.Caller.ReceiveMessage(await _secureElementService.GetMessageType(), null);
        }

        /// <summary>
        /// Relays a client's message (the Monitor's audit progress) to every client.
        /// </summary>
        public async Task SendMessage(MessageType messageType, string messageData)
        {
            await Clients.All.ReceiveMessage(messageType, messageData);
        }
    }
}
