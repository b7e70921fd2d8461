using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Worker
{
    /// <summary>
    /// The state of one client, known by the value of its Token header.
    /// </summary>
    public class WorkerSession
    {
        internal const string PreviewSuffix = "qqq";

        public WorkerSession(string apiKey)
        {
            ApiKey = apiKey;
            ScenarioManager = new ScenarioManager(this);
        }

        public string ApiKey { get; private set; }

        public ScenarioManager ScenarioManager { get; private set; }

        public void GetZipEntry(string zipPath, string entryName, Action<ZipArchiveEntry> action)
        {
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Read, Encoding.UTF8)) {
                var entry = archive.Entries.FirstOrDefault(e => e.Name.Equals(entryName, StringComparison.OrdinalIgnoreCase));
                if (entry == null) {
                    throw new FileNotFoundException("Entry " + entryName + " not found in " + zipPath, entryName);
                }
                action(entry);
            }
        }

        /// <summary>
        /// A JPEG thumbnail of an image file, or null for a file that is no image.
        /// </summary>
        public byte[] GetFilePreviewBytes(string path, bool large)
        {
            Image image;
            try {
                image = Image.FromFile(path);
            }
            catch (OutOfMemoryException) {
                return null;
            }
            catch (ArgumentException) {
                return null;
            }

            using (image) {
                int size = large ? 512 : 128;
                double scale = Math.Min(1.0, (double)size / Math.Max(image.Width, image.Height));
                var thumbnailSize = new Size(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                using (var thumbnail = new Bitmap(image, thumbnailSize))
                using (var buffer = new MemoryStream()) {
                    thumbnail.Save(buffer, ImageFormat.Jpeg);
                    return buffer.ToArray();
                }
            }
        }

        /// <summary>
        /// The content file that a preview (named realName + PreviewSuffix) belongs to, or the name
        /// itself for any other file.
        /// </summary>
        public string GetPreviewRealFileName(string name)
        {
            return name.EndsWith(PreviewSuffix, StringComparison.Ordinal) ? name.Substring(0, name.Length - PreviewSuffix.Length) : name;
        }
    }
}
