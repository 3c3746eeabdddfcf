using Seagull.BarTender.PrintServer;

namespace LanleTia.Tasks
{
    /// <summary>
    /// Queues engine work for documents.
    /// </summary>
    public static class BarTenderTaskHelper
    {
        /// <summary>
        /// Has the engine open the document (kept open for later prints); nothing without a task
        /// manager or path.
        /// </summary>
        public static void LoadBarTenderDocument(string path, TaskManager taskManager)
        {
            if (taskManager == null || string.IsNullOrEmpty(path))
            {
                return;
            }
            taskManager.TaskQueue.QueueTask(new BtTask_OpenDocument(path));
        }
    }
}
