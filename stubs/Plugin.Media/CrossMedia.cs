// Stand-in for Plugin.Media (the device's camera), which no registry serves here: only the members
// the app calls. The camera "takes" a blank placeholder image.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public int CompressionQuality { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        // A blank 1x1 PNG.
        static readonly byte[] ImageVide = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=");

        /// <summary>
        /// This is fixed at true here, whereas the real plugin reports whether the device has a
        /// camera.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        // A test sets this to make the next shot cancelled by the user.
        public bool ProchainePriseAnnulee { get; set; }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (ProchainePriseAnnulee)
            {
                ProchainePriseAnnulee = false;
                return Task.FromResult<MediaFile>(null);
            }
            // PhotoSize, CustomPhotoSize and CompressionQuality are ignored here, whereas the real
            // plugin resizes and compresses the shot by them.
            string dossier = Path.Combine(Path.GetTempPath(), "MELRIREL.Camera", options.Directory ?? string.Empty);
            Directory.CreateDirectory(dossier);
            string chemin = Path.Combine(dossier, options.Name ?? "photo.jpg");
            File.WriteAllBytes(chemin, ImageVide);
            return Task.FromResult(new MediaFile(chemin));
        }
    }
}
