using System.Net;

namespace SolriVo.Model
{
    /// <summary>
    /// What HttpHelpers sends: the address, method, body and its type, timeout in milliseconds and
    /// cookies.
    /// </summary>
    public class HttpItems
    {
        public string URL { get; set; }

        public string Method { get; set; }

        public string ContentType { get; set; }

        public string Postdata { get; set; }

        public int Timeout { get; set; }

        public CookieContainer Container { get; set; }
    }
}
