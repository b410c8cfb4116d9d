/*
 * Turns WebClient's asynchronous file download into a blocking call. Download attaches a
 * completion handler and starts DownloadFileAsync with the synchronization context cleared, then
 * polls IsBusy every 300 ms. It waits up to five more seconds for the completion arguments before
 * detaching the handler. A download error is rethrown, and otherwise the result is false if the
 * download was cancelled and true if not.
 */
using System.Threading;

namespace X.CommLib.Ctrl.Updaters
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using X.CommLib.Logs;

    public partial class WebDownloadClient : WebClient
    {
        public bool Download(string address, string fileName)
        {
            // An instance runs only one download at a time, and a call during an active download
            // throws.
            if (this.IsBusy)
            {
                throw new NotSupportedException("当前正在进行下载，无法再次进行下载");
            }

            AsyncCompletedEventArgs completedArgs = null;
            AsyncCompletedEventHandler completed = (sender, args) => completedArgs = args;
            this.DownloadFileCompleted += completed;

            // 完成事件不投递到调用线程的同步上下文，否则该线程在下方等待时事件无法执行
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                this.DownloadFileAsync(new Uri(address), fileName);
            }
            finally
            {
                // The caller's context is restored right after the asynchronous start, even if
                // starting throws.
                SynchronizationContext.SetSynchronizationContext(context);
            }
            while (this.IsBusy)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(300));
            }

            var now = DateTime.Now;
            // The completion event can arrive after IsBusy clears, so this loop gives it a
            // five-second grace window.
            while (completedArgs == null && (DateTime.Now - now) < TimeSpan.FromSeconds(5))
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(300));
            }
            this.DownloadFileCompleted -= completed;
            if (completedArgs == null)
            {
                // Thrown when no completion arguments arrived within the window.
                throw new ApplicationException("无法获取下载完成状态");
            }

            var exception = completedArgs.Error;
            if (exception != null)
            {
                throw exception;
            }
            return !completedArgs.Cancelled;
        }
    }
}
