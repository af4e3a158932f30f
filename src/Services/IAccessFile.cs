/*
 * Contract for writing a byte array to a named file.
 */
namespace com.albedex.velmevex.Services
{
    public interface IAccessFile
    {
        void CreateFile(string FileName, byte[] data);
    }
}
