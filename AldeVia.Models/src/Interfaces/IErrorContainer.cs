/*
 * Contract for collecting errors. A caller can set one global message or add coded errors, each
 * with an optional property name, and then ask whether any errors exist.
 */
using AldeVia.Models.Response;

namespace AldeVia.Models.Interfaces
{
    public interface IErrorContainer
    {
        void SetGlobalError(string errorMessage);
        void AddError(StatusCode statusCode, string property = "");
        void AddError(ManufacturerStatusCode statusCode, string property = "");
        bool HasErrors();
    }
}
