namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Media types the xAPI endpoints read and write.
    /// </summary>
    public static class MediaTypeConstants
    {
        public const string APPLICATION_JSON = "application/json";
        public const string MULTIPART_MIXED = "multipart/mixed";
        public const string APPLICATION_FORM_URLENCODED = "application/x-www-form-urlencoded";
        public const string APPLICATION_OCTET_STREAM = "application/octet-stream";
    }
}
