using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace GallaNix.Infrastructure.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Reads the whole stream into memory and decodes it as UTF-8; the stream is read from its
        /// current position and is not disposed here.
        /// </summary>
        public static async Task<string> ReadFileAsync(Stream fileStream)
        {
            await using var ms = new MemoryStream();
            await fileStream.CopyToAsync(ms);

            var bytes = ms.ToArray();
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
