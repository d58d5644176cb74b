/*
 * Contract for a client that receives a MessageType with optional text data, asynchronously.
 */
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using System.Threading.Tasks;

namespace AldeVia.Models.Interfaces
{
    public interface IMessageClient
    {
        Task ReceiveMessage(MessageType messageType, string messageData = null);
    }
}
