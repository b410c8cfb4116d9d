/*
 * Base class for types that report progress as text: a subclass calls PostLoggingMessage, which
 * raises OnLogginEvent with the message and an optional exception.
 */
namespace X.CommLib.Logs
{
    using System;

    public class NormalLogginger
    {
        public event EventHandler<LoggingEventArgs> OnLogginEvent;

        protected void PostLoggingMessage(string message, Exception exception = null)
        {
            this.PostLoggingMessage(new LoggingEventArgs(message, exception));
        }

        protected void PostLoggingMessage(LoggingEventArgs args)
        {
            // Reading the delegate once keeps the null check and the call on the same value; with
            // no subscriber the message is dropped.
            var tmp = this.OnLogginEvent;
            if (tmp != null)
            {
                tmp.Invoke(this, args);
            }
        }
    }

    public class LoggingEventArgs : EventArgs
    {
        public LoggingEventArgs(string message, Exception exception)
        {
            this.Message = message;
            this.Exception = exception;
        }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }
    }
}
