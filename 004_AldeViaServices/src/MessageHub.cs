using Microsoft.AspNetCore.SignalR;
using AldeVia.Models.EF;
using AldeVia.Models.Interfaces;

namespace AldeVia.Services
{
    public class MessageHub : Hub<IMessageClient>
    {
        /// <summary>
        /// Relays a client's message (the Monitor's audit progress) to every client.
        /// </summary>
        public async Task SendMessage(MessageType messageType, string messageData)
        {
            await Clients.All.ReceiveMessage(messageType, messageData);
        }
    }
}
