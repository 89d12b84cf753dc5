namespace ActiveXLibrary
{
    /// <summary>
    /// 基础返回时间
    /// </summary>
    public class ResponseDataTime : RequestResponse
    {
        /// <summary>
        /// 时间
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 格式化
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 区域文化
        /// </summary>
        public string Culture { get; set; }
    }
}
