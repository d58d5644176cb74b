/*
 * Wraps a result of type T together with errors, and counts as successful exactly while Error is
 * null. Every AddError overload ends in the string version. That version creates the ErrorResponse
 * on first use, finds or adds the ModelError for the property, and adds the code only if it is not
 * already there. As an IErrorContainer, it can be handed to the Validate extension methods to
 * collect field errors.
 */
using AldeVia.Models.Helpers;
using AldeVia.Models.Interfaces;

namespace AldeVia.Models.Response
{
    public class ServiceResponse<T> : IErrorContainer
    {
        public bool Success => Error == null;

        public ErrorResponse? Error { get; set; }

        public T? Data { get; set; }

        public void AddError(string statusCode, string property = "")
        {
            if (Error == null)
            {
                Error = new ErrorResponse();
            }

            // Entries are added only when no case-insensitive match exists, so SingleOrDefault
            // finds at most one. Adding "0012" for "Name" and then for "name" leaves one entry
            // holding one code.
            var entry = Error.ModelState.SingleOrDefault(x => string.Compare(x.Property, property, true) == 0);
            if (entry == null)
            {
                entry = new ModelError { Property = property };
                Error.ModelState.Add(entry);
            }

            if (!entry.Errors.Contains(statusCode))
            {
                entry.Errors.Add(statusCode);
            }
        }

        public void AddError(StatusCode statusCode, string property = "")
        {
            AddError(statusCode.ToStingCode(), property);
        }

        public void AddError(ManufacturerStatusCode statusCode, string property = "")
        {
            AddError(statusCode.ToStingCode(), property);
        }

        /// <summary>
        /// Codes from this list are filed under the empty property.
        /// </summary>
        public void AddError(IEnumerable<string>? errors)
        {
            if (errors != null)
            {
                foreach (var error in errors)
                {
                    AddError(error);
                }
            }
        }

        public void AddError(ErrorResponse error)
        {
            foreach (var modelError in error.ModelState)
            {
                AddError(modelError);
            }

            // Message never reads as blank, so this always runs, copying the default text when the
            // source had no message.
            if (error.Message.HasValue())
            {
                SetGlobalError(error.Message);
            }
        }

        public void AddError(ModelError error)
        {
            foreach (var err in error.Errors)
            {
                AddError(err, error.Property);
            }
        }

        public void SetGlobalError(string errorMessage)
        {
            if (Error == null)
            {
                Error = new ErrorResponse();
            }

            Error.Message = errorMessage;
        }

        public bool HasErrors() => !Success;

        public override string ToString() => this.ToJson();
    }
}
