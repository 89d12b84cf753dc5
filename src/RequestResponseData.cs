using Newtonsoft.Json;


namespace ActiveXLibrary
{
    public class RequestResponse
    {
        public int code { get; set; }

        public string msg { get; set; }
    }

    public class ResponseDataTime : RequestResponse
    {
        public string Data { get; set; }
        public string Culture { get; set; }
        public string Format { get; set; }
    }

}
