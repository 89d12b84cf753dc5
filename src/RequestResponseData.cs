/*
 * Holds a numeric code and message text as a response pair.
 */
using Newtonsoft.Json;


namespace ActiveXLibrary
{
    public class RequestResponse
    {
        public int code { get; set; }

        public string msg { get; set; }
    }

}
