// Device stand-in for net10.0 (the Android class of the same name saves into MediaStore Downloads):
// saves the file into the Downloads folder of the host that plays the phone and opens it through the Launcher.
using com.albedex.velmevex.Services;

namespace com.albedex.velmevex.mobile.Platforms
{
    public class AccessFileImplementService : IAccessFile
    {
        public static string DownloadsFolder { get; set; } = Path.Combine(Path.GetTempPath(), "Downloads");

        public void CreateFile(string FileName, byte[] data)
        {
            Directory.CreateDirectory(DownloadsFolder);
            var path = Path.Combine(DownloadsFolder, Path.GetFileName(FileName));
            File.WriteAllBytes(path, data);

            Launcher.OpenAsync(new OpenFileRequest(FileName, new ReadOnlyFile(path)));
        }
    }
}
