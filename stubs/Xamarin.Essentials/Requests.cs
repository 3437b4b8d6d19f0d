// Stand-in for Xamarin.Essentials: Share, FilePicker, Launcher and Email, each recording its request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    /// <summary>A file by path.</summary>
    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest()
        {
        }

        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    /// <summary>Records each share (EssentialsHost.Shares).</summary>
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentException("A file is required.", nameof(request));

            EssentialsHost.Shares.Add(request);
            return Task.CompletedTask;
        }
    }

    /// <summary>Returns the files the host queued (EssentialsHost.FilesToPick); none means cancelled.</summary>
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync()
        {
            var path = EssentialsHost.FilesToPick.Count > 0 ? EssentialsHost.FilesToPick.Dequeue() : null;
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    /// <summary>Records each opened address (EssentialsHost.OpenedUris).</summary>
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            EssentialsHost.OpenedUris.Add(uri);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    /// <summary>Records each composed mail (EssentialsHost.Emails).</summary>
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            EssentialsHost.Emails.Add(message);
            return Task.CompletedTask;
        }
    }
}
