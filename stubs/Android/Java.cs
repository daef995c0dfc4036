// Stand-in for Mono.Android's Java bindings: Java.Lang.Object/Throwable and its exceptions, Java.IO.File over the real file system, Java.Util.Locale.
using System;
using System.Globalization;
using System.IO;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        /// <summary>
        /// Only sets the flag here; no Java peer is released, as Mono.Android's Dispose would do.
        /// </summary>
        protected virtual void Dispose(bool disposing) => IsDisposed = true;
    }

    public interface ICharSequence
    {
        int Length();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class RuntimeException : Throwable
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool RenameTo(File dest)
        {
            try
            {
                if (System.IO.File.Exists(Path)) System.IO.File.Move(Path, dest.Path, true);
                else if (Directory.Exists(Path)) Directory.Move(Path, dest.Path);
                else return false;
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(Path)) System.IO.File.Delete(Path);
                else if (Directory.Exists(Path)) Directory.Delete(Path);
                else return false;
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language.ToLowerInvariant(); }
        public string Language { get; }
        public static Locale Default { get; set; } = new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        public override string ToString() => Language;
    }
}
