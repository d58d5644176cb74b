/*
 * Shapes errors as a message plus a list of ModelError entries, each grouping error codes under a
 * property name. The StatusCode constructor turns the code into its four-digit string and hands it
 * to the list constructor. That constructor puts all codes into a single ModelError with an empty
 * Property.
 */
using AldeVia.Models.Helpers;

namespace AldeVia.Models.Response
{
    public class ModelError
    {
        public string Property { get; set; } = string.Empty;
        public List<string> Errors { get; set; } = new List<string>();
        /// <summary>
        /// With an empty Property, only the comma-joined codes are printed.
        /// </summary>
        public  string ToPrint() => this.Property.HasValue() ? this.Property + ": " + string.Join(", ", this.Errors) : string.Join(", ", this.Errors);
    }

    public class ErrorResponse
    {
        private string? _message;

        public string Message
        {
            // A null or blank message reads back as the default text, so Message never reads as
            // empty.
            get => this._message.HasValue() ? this._message : "The request is invalid";
            set => this._message = value;
        }

        public List<ModelError> ModelState { get; set; } = new List<ModelError>();

        public ErrorResponse()
        {
        }

        public ErrorResponse(StatusCode statusCode)
            : this(new List<string>()
            {
                statusCode.ToStingCode()
            })
        {
        }

        public ErrorResponse(IEnumerable<string> statusCodes)
            : this()
        {
            this.ModelState = new List<ModelError>()
            {
                new ModelError()
                {
                    Errors = statusCodes.ToList<string>()
                }
            };
        }

        public override string ToString() => this.ToJson<ErrorResponse>();
    }
}
