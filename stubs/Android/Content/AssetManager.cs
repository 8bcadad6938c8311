// Stand-in for Android.Content.Res.AssetManager: the app's Assets folder, copied beside the
// built program.
using System;
using System.IO;
using Java.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// Opens the asset called fileName; throws FileNotFoundException when there is none.
        /// </summary>
        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!System.IO.File.Exists(path))
                throw new FileNotFoundException("No asset " + fileName, path);
            return new AssetFileDescriptor(new FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    /// <summary>
    /// Where an asset's bytes lie in its file.
    /// </summary>
    public class AssetFileDescriptor : Java.Lang.Object
    {
        public AssetFileDescriptor(FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public FileDescriptor FileDescriptor { get; private set; }

        public long StartOffset { get; private set; }

        public long Length { get; private set; }

        /// <summary>
        /// The stand-in holds no open handle, so there is nothing to release.
        /// </summary>
        public void Close()
        {
        }
    }
}
