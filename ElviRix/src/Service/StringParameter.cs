/*
 * A multipart text parameter that can ask for URL encoding when written.
 */
namespace ElviRix.Service
{
    internal class StringParameter : MultipartParameter
    {
        public bool UrlEncode { get; set; }
    }
}
