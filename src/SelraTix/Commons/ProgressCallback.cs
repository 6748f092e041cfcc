/*
 * Passes each report to a delegate by storing the message and severity on this one shared
 * instance, then handing the instance over.
 */
using System;

namespace SelraTix.Commons
{
    /// <summary>
    /// Hands each message a builder reports, with its severity, to the caller's delegate.
    /// </summary>
    public class ProgressCallback
    {
        public enum MessageSeverity
        {
            INFO,
            WARN,
            ERROR
        }

        private readonly Action<ProgressCallback> _callback;

        public ProgressCallback(Action<ProgressCallback> callback)
        {
            _callback = callback;
        }

        public string Message { get; private set; }

        public MessageSeverity Severity { get; private set; }

        public void Report(string message, MessageSeverity severity = MessageSeverity.INFO)
        {
            // Both values are set before the call because the delegate gets this same instance; a
            // later Report overwrites them, so a delegate that needs them afterwards must copy
            // them.
            Message = message;
            Severity = severity;
            _callback(this);
        }
    }
}
