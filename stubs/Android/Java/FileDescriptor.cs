// Stand-in for Java.IO.FileDescriptor: an open file, known here by its path.
namespace Java.IO
{
    public class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; private set; }
    }
}
