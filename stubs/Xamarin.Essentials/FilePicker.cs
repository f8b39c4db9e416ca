// Stand-in for Xamarin.Essentials (the device's APIs): the file picker answers with the files a
// test or a driver queued, and with null (cancelled) when none are queued.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        public static readonly FilePickerFileType Images = new FilePickerFileType();
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FileName { get; set; }
        public string FullPath { get; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public static class FilePicker
    {
        // Each queued entry is the answer to one pick: the paths the user chooses.
        public static ConcurrentQueue<string[]> Choix { get; } = new ConcurrentQueue<string[]>();

        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            return Task.FromResult(Choisir()?.FirstOrDefault());
        }

        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            return Task.FromResult(Choisir());
        }

        static IEnumerable<FileResult> Choisir()
        {
            return Choix.TryDequeue(out string[] chemins) ? chemins.Select(c => new FileResult(c)).ToList() : null;
        }
    }
}
