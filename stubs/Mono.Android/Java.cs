// Stand-in for Mono.Android: the Java.* types the app uses (Object, ICharSequence, Class, Locale, File).
using System;

namespace Java.Lang
{
    /// <summary>Base of Java-backed objects; disposing only marks it.</summary>
    public class Object : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>Text as Android's views take it.</summary>
    public interface ICharSequence
    {
        string ToString();
    }

    /// <summary>A Java class object wrapping a .NET type.</summary>
    public sealed class Class : Object
    {
        private Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string Name => Type.FullName;

        public static Class FromType(Type type)
        {
            return new Class(type);
        }
    }
}

namespace Java.Util
{
    /// <summary>A language and country; <see cref="Default"/> is the device locale the host sets.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country = "")
        {
            Language = language ?? "";
            Country = country ?? "";
        }

        public static Locale Default { get; set; } = new Locale("en", "US");

        public string Language { get; }

        public string Country { get; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
        }
    }
}

namespace Java.IO
{
    /// <summary>A path on the device.</summary>
    public sealed class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;

        public bool Exists()
        {
            return System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        }

        public override string ToString()
        {
            return AbsolutePath;
        }
    }
}

namespace Java.Lang
{
    /// <summary>A plain Java string as a char sequence.</summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? "";
        }

        public override string ToString()
        {
            return _value;
        }
    }

    public class IndexOutOfBoundsException : System.Exception
    {
        public IndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    public class IllegalStateException : System.Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }
}
