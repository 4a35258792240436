// Stand-in for TheCodeKing.Net.Messaging (XDMessaging): channels between processes on this machine.
// A message is a file in a folder under Path.GetTempPath(), watched by every listener; each listener
// raises MessageReceived for the channels registered on it, in this process or another.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace TheCodeKing.Net.Messaging
{
    public class DataGram
    {
        public DataGram(string channel, string message)
        {
            Channel = channel;
            Message = message;
        }

        public string Channel { get; }
        public string Message { get; }
    }

    public class XDMessageEventArgs : EventArgs
    {
        public XDMessageEventArgs(DataGram dataGram)
        {
            DataGram = dataGram;
        }

        public DataGram DataGram { get; }
    }

    public static class XDBroadcast
    {
        // Folder shared by senders and listeners; one file per message: channel line, then the message.
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "XDMessaging");

        public static void SendToChannel(string channel, string message)
        {
            Directory.CreateDirectory(Folder);
            // Messages a minute old have been seen by every listener
            foreach (string old in Directory.GetFiles(Folder, "*.msg"))
            {
                try { if (File.GetLastWriteTimeUtc(old) < DateTime.UtcNow.AddMinutes(-1)) File.Delete(old); }
                catch (IOException) { }
            }
            // Written under another name and renamed, so listeners never read half a message
            string name = DateTime.UtcNow.Ticks.ToString("D20") + "-" + Guid.NewGuid().ToString("N");
            string tmp = Path.Combine(Folder, name + ".tmp");
            File.WriteAllText(tmp, channel + "\n" + message, Encoding.UTF8);
            File.Move(tmp, Path.Combine(Folder, name + ".msg"));
        }
    }

    public class XDListener
    {
        public delegate void XDMessageHandler(object sender, XDMessageEventArgs e);

        public event XDMessageHandler MessageReceived;

        private readonly HashSet<string> _channels = new HashSet<string>();
        private readonly FileSystemWatcher _watcher;
        // Messages are raised on the thread that created the listener when it has a synchronization context
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public XDListener()
        {
            Directory.CreateDirectory(XDBroadcast.Folder);
            _watcher = new FileSystemWatcher(XDBroadcast.Folder, "*.msg");
            _watcher.Created += (s, e) => OnFile(e.FullPath);
            _watcher.Renamed += (s, e) => OnFile(e.FullPath);
            _watcher.EnableRaisingEvents = true;
        }

        public void RegisterChannel(string channelName)
        {
            lock (_channels) _channels.Add(channelName);
        }

        public void UnRegisterChannel(string channelName)
        {
            lock (_channels) _channels.Remove(channelName);
        }

        private void OnFile(string path)
        {
            if (!path.EndsWith(".msg", StringComparison.Ordinal))
                return;
            string text;
            try { text = File.ReadAllText(path, Encoding.UTF8); }
            catch (IOException) { return; }
            int nl = text.IndexOf('\n');
            if (nl < 0)
                return;
            DataGram dataGram = new DataGram(text.Substring(0, nl), text.Substring(nl + 1));
            lock (_channels)
            {
                if (!_channels.Contains(dataGram.Channel))
                    return;
            }
            if (_context != null)
                _context.Post(_ => MessageReceived?.Invoke(this, new XDMessageEventArgs(dataGram)), null);
            else
                MessageReceived?.Invoke(this, new XDMessageEventArgs(dataGram));
        }
    }
}
