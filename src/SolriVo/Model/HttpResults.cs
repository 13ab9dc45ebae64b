using System.Net;

namespace SolriVo.Model
{
    /// <summary>
    /// The answer HttpHelpers hands to its callback; StatusCode stays 0 when no answer came.
    /// </summary>
    public class HttpResults
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }
    }
}
