/*
 * A named text value sent as one multipart body part.
 */
namespace ElviRix.Service
{
    internal class MultipartParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
