// Stand-in for the small types of Rebex Terminal Emulation (a paid library that no registry here
// serves): the options, screen, events, exception and enums that the TriSonica program uses.
using System;

namespace Rebex.TerminalEmulation
{
    public enum TerminalType { Ansi }

    public enum ColorScheme { Standard }

    public enum AutoWrapMode { Enabled }

    public enum CursorKeyMode { Application }

    public enum DataProcessingMode { None, Automatic }

    public enum TerminalExceptionStatus { OperationFailure, ProcessingError, ReceivingError, Timeout, UnclassifiableError }

    public enum FileTransferProgressState { Starting, Transferring, Completing, Completed }

    public enum FileTransferBlockSize { Size1024 = 1024 }

    // Recorded settings: the control always shows plain text, escape sequences stripped, wrapped, light on black.
    public class TerminalOptions
    {
        public TerminalType TerminalType { get; set; }
        public ColorScheme ColorScheme { get; set; }
        public AutoWrapMode AutoWrapMode { get; set; }
        public CursorKeyMode CursorKeyMode { get; set; }
    }

    public class TerminalScreen
    {
        private readonly TerminalControl terminal;

        internal TerminalScreen(TerminalControl terminal)
        {
            this.terminal = terminal;
        }

        public void Clear()
        {
            terminal.ClearDisplay();
        }
    }

    public class ScriptEvent
    {
        public ScriptEvent(string text)
        {
            Text = text;
        }

        internal string Text { get; private set; }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        internal DataReceivedEventArgs(string strippedData)
        {
            StrippedData = strippedData;
        }

        public string StrippedData { get; private set; }
    }

    public class TerminalException : Exception
    {
        public TerminalException(TerminalExceptionStatus status, string message) : base(message)
        {
            Status = status;
        }

        public TerminalExceptionStatus Status { get; private set; }
    }
}
