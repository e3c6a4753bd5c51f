// Stand-in for Rebex Terminal Emulation's scripting object (a paid library that no registry here
// serves): sends text to the bound port and reads what the port kept while the control is in None
// mode. Reads wait up to Timeout ms and then throw TerminalException with Status Timeout.
using System;
using System.Threading;

namespace Rebex.TerminalEmulation
{
    public class Scripting
    {
        private readonly TerminalControl terminal;

        internal Scripting(TerminalControl terminal)
        {
            this.terminal = terminal;
            Timeout = 60000;
        }

        public bool TrimReadUntilResponse { get; set; }

        public int Timeout { get; set; }

        // Hands over, and clears, what was received and not yet read.
        public string ReceivedData
        {
            get { return terminal.Take(data => data.Length, 0); }
        }

        public void Send(string text)
        {
            terminal.Write(text);
        }

        public void Send(ConsoleKey key, ConsoleModifiers modifiers)
        {
            char c = (char)key;
            if ((modifiers & ConsoleModifiers.Control) != 0 && key >= ConsoleKey.A && key <= ConsoleKey.Z)
                c = (char)(key - ConsoleKey.A + 1);
            terminal.Write(c.ToString());
        }

        public string ReadUntil(string text)
        {
            return ReadUntil(new ScriptEvent(text));
        }

        // Returns the text received up to and including the first of the given strings.
        public string ReadUntil(params ScriptEvent[] events)
        {
            int matched = 0;
            string response = terminal.Take(data =>
            {
                int end = -1;
                foreach (ScriptEvent e in events)
                {
                    int index = data.IndexOf(e.Text, StringComparison.Ordinal);
                    if (index >= 0 && (end < 0 || index + e.Text.Length < end))
                    {
                        end = index + e.Text.Length;
                        matched = e.Text.Length;
                    }
                }
                return end;
            }, Timeout);
            return TrimReadUntilResponse ? response.Substring(0, response.Length - matched) : response;
        }

        public void WaitFor(string text)
        {
            ReadUntil(text);
        }

        // Lets incoming data arrive for timeout ms, then shows it and raises DataReceived with it.
        public void Process(int timeout)
        {
            Thread.Sleep(timeout);
            terminal.ProcessKept();
        }
    }
}
