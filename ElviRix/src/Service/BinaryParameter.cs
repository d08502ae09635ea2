/*
 * A multipart body part holding raw bytes and a file name.
 */
namespace ElviRix.Service
{
    class BinaryParameter:MultipartParameter
    {
        public new byte[] Value { get; set; }
        public string FileName { get; set; }
    }
}
