namespace com.albedex.velmevex.Core
{
    public static class Utils
    {
        /// <summary>
        /// Reads the whole stream; the content length, when known (not -1), sizes the buffer.
        /// </summary>
        public static byte[] ReadFully(Stream input, long contentLength)
        {
            using var memory = contentLength > 0 ? new MemoryStream((int)contentLength) : new MemoryStream();
            input.CopyTo(memory);
            return memory.ToArray();
        }
    }
}
