// Stand-in for Rebex Terminal Emulation's TerminalControl (a paid library that no registry here
// serves): a Windows Forms text view bound to a serial channel. Escape sequences are not emulated:
// they are stripped, and the text is shown plain. While bound, a reader thread takes the port's
// bytes as they come; in Automatic mode they are shown and raised as DataReceived (on the reader
// thread), in None mode they are kept for Scripting and Transfers to read.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Rebex.TerminalEmulation
{
    /// <summary>
    /// Shares one lock-guarded buffer of received characters between the reader thread, which
    /// appends each byte as a char and wakes any Take waiting on it, and the consumers that drain
    /// it. In Automatic mode ProcessKept drains the buffer, writes the raw text to Recorder, strips
    /// it and queues it for display, posting at most one UpdateDisplay at a time to the
    /// SynchronizationContext captured at construction. UpdateDisplay turns LF into CRLF, applies
    /// backspace, drops other control characters except tab, and trims the oldest lines beyond
    /// HistoryMaxLength. Keystrokes and right-click pastes go straight to the port, with write
    /// failures ignored, and Bind first unbinds any earlier port.
    /// </summary>
    public class TerminalControl : TextBox
    {
        private static readonly Regex EscapeSequence = new Regex(@"\x1B(\[[0-?]*[ -/]*[@-~]|[@-_])");

        private readonly object sync = new object();
        private readonly StringBuilder kept = new StringBuilder();
        private readonly StringBuilder toDisplay = new StringBuilder();
        private readonly SynchronizationContext uiContext;
        private bool displayQueued;
        private int column;
        private SerialPortChannel channel;
        private Thread reader;

        public TerminalControl()
        {
            uiContext = SynchronizationContext.Current;
            Multiline = true;
            ReadOnly = true;
            WordWrap = true;
            AcceptsReturn = true;
            AcceptsTab = true;
            MaxLength = int.MaxValue;
            ScrollBars = ScrollBars.Vertical;
            BackColor = Color.Black;
            ForeColor = Color.LightGray;
            HistoryMaxLength = 1000;
            EnableMouseWheel = true;
            UserInputEnabled = true;
            Options = new TerminalOptions();
            Screen = new TerminalScreen(this);
            Scripting = new Scripting(this);
            Transfers = new FileTransfers(this);
        }

        public event EventHandler<DataReceivedEventArgs> DataReceived;

        public TerminalOptions Options { get; private set; }
        public TerminalScreen Screen { get; private set; }
        public Scripting Scripting { get; private set; }
        public FileTransfers Transfers { get; private set; }
        public DataProcessingMode DataProcessingMode { get; private set; }
        public bool AutoAdjustTerminalSize { get; set; }
        public bool EnableMouseWheel { get; set; }
        public Cursor CursorMouse { get; set; }
        public Cursor CursorText { get; set; }
        public int HistoryMaxLength { get; set; }
        public bool MousePasteEnabled { get; set; }
        public TextWriter Recorder { get; set; }
        public bool UserInputEnabled { get; set; }

        public bool ScrollBarEnabled
        {
            get { return ScrollBars != ScrollBars.None; }
            set { ScrollBars = value ? ScrollBars.Vertical : ScrollBars.None; }
        }

        // With AutoAdjustTerminalSize the screen follows the control's size; else the control fits the screen.
        public void SetScreenSize(int columns, int rows)
        {
            if (!AutoAdjustTerminalSize)
            {
                Size cell = TextRenderer.MeasureText("W", Font);
                ClientSize = new Size(cell.Width * columns, cell.Height * rows);
            }
        }

        public void SetDataProcessingMode(DataProcessingMode mode)
        {
            DataProcessingMode = mode;
        }

        public void Bind(SerialPortChannel serialChannel)
        {
            Unbind();
            channel = serialChannel;
            DataProcessingMode = DataProcessingMode.Automatic;
            reader = new Thread(ReadPort) { IsBackground = true, Name = "TerminalControl reader" };
            reader.Start(serialChannel);
        }

        // Stops reading and closes the port, so that it can be opened again.
        public void Unbind()
        {
            SerialPortChannel bound = channel;
            if (bound == null)
                return;
            channel = null;
            reader.Join(1000);
            bound.Port.Close();
            lock (sync)
            {
                kept.Clear();
            }
        }

        internal void Write(string text)
        {
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                bytes[i] = (byte)text[i];
            Write(bytes);
        }

        internal void Write(byte[] bytes)
        {
            SerialPortChannel bound = channel;
            if (bound == null)
                return;
            try
            {
                bound.Port.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is TimeoutException)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, e.Message);
            }
        }

        // Waits up to timeout ms until end(kept data) is not negative, then hands over and removes the data up to that index.
        internal string Take(Func<string, int> end, int timeout)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            lock (sync)
            {
                while (true)
                {
                    string data = kept.ToString();
                    int index = end(data);
                    if (index >= 0)
                    {
                        kept.Remove(0, index);
                        return data.Substring(0, index);
                    }
                    int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                        throw new TerminalException(TerminalExceptionStatus.Timeout, "Timeout while waiting for data.");
                    Monitor.Wait(sync, left);
                }
            }
        }

        // Shows what was kept, and raises DataReceived with it.
        internal void ProcessKept()
        {
            string text;
            lock (sync)
            {
                text = kept.ToString();
                kept.Clear();
            }
            if (text.Length == 0)
                return;
            if (Recorder != null)
                Recorder.Write(text);
            string stripped = EscapeSequence.Replace(text, "");
            lock (sync)
            {
                toDisplay.Append(stripped);
                if (!displayQueued)
                {
                    displayQueued = true;
                    uiContext.Post(state => UpdateDisplay(), null);
                }
            }
            EventHandler<DataReceivedEventArgs> handler = DataReceived;
            if (handler != null)
                handler(this, new DataReceivedEventArgs(stripped));
        }

        internal void ClearDisplay()
        {
            lock (sync)
            {
                toDisplay.Clear();
            }
            uiContext.Post(state => { Clear(); column = 0; }, null);
        }

        private void ReadPort(object state)
        {
            SerialPortChannel bound = (SerialPortChannel)state;
            byte[] buffer = new byte[4096];
            while (channel == bound)
            {
                int count = 0;
                try
                {
                    count = bound.Port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException)
                {
                    return;
                }
                lock (sync)
                {
                    for (int i = 0; i < count; i++)
                        kept.Append((char)buffer[i]);
                    Monitor.PulseAll(sync);
                }
                if (DataProcessingMode == DataProcessingMode.Automatic)
                    ProcessKept();
            }
        }

        private void UpdateDisplay()
        {
            string text;
            lock (sync)
            {
                text = toDisplay.ToString();
                toDisplay.Clear();
                displayQueued = false;
            }
            StringBuilder shown = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    shown.Append("\r\n");
                    column = 0;
                }
                else if (c == '\b' && column > 0)
                {
                    AppendText(shown.ToString());
                    shown.Clear();
                    Select(TextLength - 1, 1);
                    SelectedText = "";
                    column--;
                }
                else if (c == '\t' || c >= ' ')
                {
                    shown.Append(c);
                    column++;
                }
            }
            AppendText(shown.ToString());
            int excess = GetLineFromCharIndex(TextLength) + 1 - HistoryMaxLength;
            if (excess > 0)
            {
                Select(0, GetFirstCharIndexFromLine(excess));
                SelectedText = "";
                Select(TextLength, 0);
                ScrollToCaret();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (UserInputEnabled)
                SendInput(e.KeyChar.ToString());
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && MousePasteEnabled && UserInputEnabled && Clipboard.ContainsText())
                SendInput(Clipboard.GetText());
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Cursor = (UserInputEnabled ? CursorText : CursorMouse) ?? Cursors.Default;
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSEWHEEL = 0x020A;
            if (m.Msg == WM_MOUSEWHEEL && !EnableMouseWheel)
                return;
            base.WndProc(ref m);
        }

        private void SendInput(string text)
        {
            try
            {
                Write(text);
            }
            catch (TerminalException)
            {
            }
        }
    }
}
