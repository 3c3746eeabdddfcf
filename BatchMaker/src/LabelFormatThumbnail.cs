using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Seagull.BarTender.Print;
using Seagull.BarTender.PrintServer;
using Seagull.BarTender.PrintServer.Tasks;
using Seagull.Librarian;

namespace BatchMaker
{
    /// <summary>
    /// Makes the preview images of label formats through the engine, on a worker thread; the result
    /// comes back through the Generated or Error event.
    /// </summary>
    public static class LabelFormatThumbnail
    {
        /// <summary>The longer side of a thumbnail, in pixels.</summary>
        public const int ThumbnailSize = 300;

        /// <summary>How long an export may take, in milliseconds.</summary>
        public const int Timeout = 30000;

        private static readonly object m_lock = new object();
        private static EventHandler<LabelFormatThumbnailEventArgs> m_generated;
        private static EventHandler<LabelFormatThumbnailEventArgs> m_error;
        // a result that came before anyone listened: it goes to the first listener
        private static LabelFormatThumbnailEventArgs m_unheardGenerated;
        private static LabelFormatThumbnailEventArgs m_unheardError;

        public static event EventHandler<LabelFormatThumbnailEventArgs> Generated
        {
            add { Listen(ref m_generated, ref m_unheardGenerated, value); }
            remove { lock (m_lock) { m_generated -= value; } }
        }

        public static event EventHandler<LabelFormatThumbnailEventArgs> Error
        {
            add { Listen(ref m_error, ref m_unheardError, value); }
            remove { lock (m_lock) { m_error -= value; } }
        }

        private static void Listen(ref EventHandler<LabelFormatThumbnailEventArgs> listeners, ref LabelFormatThumbnailEventArgs unheard, EventHandler<LabelFormatThumbnailEventArgs> listener)
        {
            LabelFormatThumbnailEventArgs e;
            lock (m_lock)
            {
                listeners += listener;
                e = unheard;
                unheard = null;
            }
            // Raised outside the lock so a handler may add or remove listeners. Only the newly
            // added listener receives the parked result.
            if (e != null)
                Raise(listener, e);
        }

        /// <summary>Starts making the thumbnail of a label format for a list entry.</summary>
        public static void Generate(string fileName, CommandItem item)
        {
            ThreadPool.QueueUserWorkItem(delegate { Run(fileName, item); });
        }

        /// <summary>Makes the thumbnail and raises Generated or Error.</summary>
        internal static void Run(string fileName, CommandItem item)
        {
            Messages messages = new Messages();
            Image image = null;
            try
            {
                TaskManager taskManager = TaskManagerSingleton.GetInstance();
                if (taskManager == null)
                {
                    messages.Add(new Message(TaskManagerSingleton.StartError, 0, MessageSeverity.Error, "Engine"));
                }
                else
                {
                    LabelFormat format = new LabelFormat(LibrarianSupport.Instance.GetFileSystemPath(fileName));
                    // A new name for every call keeps concurrent exports from writing the same
                    // file.
                    string imageFile = Path.Combine(Path.GetTempPath(), "BatchMaker-" + Guid.NewGuid().ToString("N") + ".png");

                    ExportImageToFileTask task = new ExportImageToFileTask(format, imageFile, ImageType.PNG,
                        GetResolution(format), ColorDepth.Colors24Bit, OverwriteOptions.Overwrite);
                    TaskStatus status = taskManager.TaskQueue.QueueTaskAndWait(task, Timeout);
                    if (status == TaskStatus.Succeeded && File.Exists(imageFile))
                    {
                        // the image is copied, so the file can be deleted
                        using (Image exported = Image.FromFile(imageFile))
                        {
                            image = new Bitmap(exported);
                        }
                        File.Delete(imageFile);
                    }
                    else
                    {
                        foreach (Message message in task.Messages)
                            messages.Add(message);
                        // A failure the engine gave no reason for still carries one message: the
                        // status name.
                        if (messages.Count == 0)
                            messages.Add(new Message(status.ToString(), 0, MessageSeverity.Error, "Engine"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the engine or the file, ends as an Error event instead of
                // escaping the pool thread.
                messages.Add(new Message(ex.Message, 0, MessageSeverity.Error, "Engine"));
            }

            LabelFormatThumbnailEventArgs e = new LabelFormatThumbnailEventArgs(item, image, messages);
            EventHandler<LabelFormatThumbnailEventArgs> handler;
            lock (m_lock)
            {
                // Checking for listeners and parking the result share one lock with Listen, so a
                // listener added meanwhile is either raised here or receives the parked result,
                // and no result is lost.
                handler = image != null ? m_generated : m_error;
                if (handler == null)
                {
                    if (image != null)
                        m_unheardGenerated = e;
                    else
                        m_unheardError = e;
                    return;
                }
            }
            Raise(handler, e);
        }

        private static void Raise(EventHandler<LabelFormatThumbnailEventArgs> handler, LabelFormatThumbnailEventArgs e)
        {
            // Each listener is called on its own so a closed window does not stop the others.
            // Other exceptions are not caught here.
            foreach (EventHandler<LabelFormatThumbnailEventArgs> listener in handler.GetInvocationList())
            {
                try
                {
                    // Listeners run on a thread-pool thread, with a null sender.
                    listener(null, e);
                }
                catch (ObjectDisposedException)
                {
                    // a window that asked for thumbnails was closed meanwhile
                }
            }
        }

        // the thumbnail keeps the proportions of the label's page
        private static Resolution GetResolution(LabelFormat format)
        {
            float width = format.PageSetup.PaperWidth;
            float height = format.PageSetup.PaperHeight;
            // An unknown or zero page size gives a square thumbnail.
            if (width <= 0 || height <= 0)
                return new Resolution(ThumbnailSize, ThumbnailSize);
            // A 4 by 2 page gives 300 by 150, and a 2 by 6 page gives 100 by 300. Math.Max keeps a
            // very thin side at least 1 pixel.
            if (width >= height)
                return new Resolution(ThumbnailSize, Math.Max(1, (int)(ThumbnailSize * height / width)));
            return new Resolution(Math.Max(1, (int)(ThumbnailSize * width / height)), ThumbnailSize);
        }
    }

    /// <summary>The outcome of a thumbnail: the image, or the messages telling why there is none.</summary>
    public class LabelFormatThumbnailEventArgs : EventArgs
    {
        public LabelFormatThumbnailEventArgs(CommandItem commandItem, Image image, Messages messages)
        {
            CommandItem = commandItem;
            Image = image;
            Messages = messages;
        }

        public CommandItem CommandItem { get; private set; }

        public Image Image { get; private set; }

        public Messages Messages { get; private set; }
    }
}
