// Stand-in for Rebex Terminal Emulation's file transfers (a paid library that no registry here
// serves): a YModem-1K batch sender over the bound port, CRC-16 blocks, reading the receiver's
// answers from what the control keeps in None mode. Waits use Scripting.Timeout.
using System;
using System.IO;
using System.Text;

namespace Rebex.TerminalEmulation
{
    public class FileTransfers
    {
        private readonly TerminalControl terminal;

        internal FileTransfers(TerminalControl terminal)
        {
            this.terminal = terminal;
            BlockSize = FileTransferBlockSize.Size1024;
        }

        public event EventHandler<FileTransferProgressChangedEventArgs> TransferProgressChanged;

        public FileTransferBlockSize BlockSize { get; set; }

        public YModemSender StartSender()
        {
            return new YModemSender(terminal, this);
        }

        internal void Report(FileTransferProgressState state, string fileName, double percentage)
        {
            EventHandler<FileTransferProgressChangedEventArgs> handler = TransferProgressChanged;
            if (handler != null)
                handler(this, new FileTransferProgressChangedEventArgs(state, fileName, percentage));
        }
    }

    public class FileTransferProgressChangedEventArgs : EventArgs
    {
        internal FileTransferProgressChangedEventArgs(FileTransferProgressState state, string fileName, double progressPercentage)
        {
            State = state;
            FileName = fileName;
            ProgressPercentage = progressPercentage;
        }

        public FileTransferProgressState State { get; private set; }
        public string FileName { get; private set; }
        public double ProgressPercentage { get; private set; }
    }

    public sealed class YModemSender : IDisposable
    {
        private const byte SOH = 0x01, STX = 0x02, EOT = 0x04, ACK = 0x06, CAN = 0x18, PAD = 0x1A;
        private const int MaxTries = 10;

        private readonly TerminalControl terminal;
        private readonly FileTransfers transfers;

        internal YModemSender(TerminalControl terminal, FileTransfers transfers)
        {
            this.terminal = terminal;
            this.transfers = transfers;
        }

        public void Send(string path)
        {
            byte[] file = File.ReadAllBytes(path);
            string name = Path.GetFileName(path);
            transfers.Report(FileTransferProgressState.Starting, name, 0);

            terminal.Scripting.WaitFor("C");
            SendBlock(0, Encoding.ASCII.GetBytes(name + "\0" + file.Length + "\0"));
            terminal.Scripting.WaitFor("C");

            int size = (int)transfers.BlockSize;
            int number = 1;
            for (int offset = 0; offset < file.Length; offset += size)
            {
                byte[] data = new byte[Math.Min(size, file.Length - offset)];
                Array.Copy(file, offset, data, 0, data.Length);
                SendBlock(number++, data);
                transfers.Report(FileTransferProgressState.Transferring, name, 100.0 * (offset + data.Length) / file.Length);
            }

            transfers.Report(FileTransferProgressState.Completing, name, 100);
            Exchange(new byte[] { EOT });
            transfers.Report(FileTransferProgressState.Completed, name, 100);
        }

        // Ends the batch with an empty block 0.
        public void Finish()
        {
            terminal.Scripting.WaitFor("C");
            SendBlock(0, new byte[0]);
        }

        public void Dispose()
        {
        }

        // Block 0 goes in 128 bytes when it fits; file blocks in BlockSize bytes, padded.
        private void SendBlock(int number, byte[] data)
        {
            int length = number == 0 && data.Length <= 128 ? 128 : (int)transfers.BlockSize;
            byte[] packet = new byte[length + 5];
            packet[0] = length == 128 ? SOH : STX;
            packet[1] = (byte)number;
            packet[2] = (byte)(255 - (byte)number);
            for (int i = 0; i < length; i++)
                packet[3 + i] = i < data.Length ? data[i] : (number == 0 ? (byte)0 : PAD);
            ushort crc = 0;
            for (int i = 3; i < length + 3; i++)
            {
                crc ^= (ushort)(packet[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            packet[length + 3] = (byte)(crc >> 8);
            packet[length + 4] = (byte)crc;
            Exchange(packet);
        }

        // Sends the packet, with stale input dropped, until the receiver acknowledges it; any other answer but a cancel asks for it again.
        private void Exchange(byte[] packet)
        {
            for (int tries = 0; tries < MaxTries; tries++)
            {
                terminal.Take(data => data.Length, 0);
                terminal.Write(packet);
                char answer = terminal.Take(data => data.Length > 0 ? 1 : -1, terminal.Scripting.Timeout)[0];
                if (answer == ACK)
                    return;
                if (answer == CAN)
                    throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The receiver cancelled the transfer.");
            }
            throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The receiver did not accept a block.");
        }
    }
}
