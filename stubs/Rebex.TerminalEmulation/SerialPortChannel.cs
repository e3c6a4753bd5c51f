// Stand-in for Rebex Terminal Emulation's serial port channel (Rebex is a paid library that no
// registry here serves): it opens the port when made, and throws when the port cannot be opened.
using System.IO.Ports;

namespace Rebex.TerminalEmulation
{
    public class SerialPortChannel
    {
        public SerialPortChannel(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            Port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            Port.ReadTimeout = 50;
            Port.Open();
        }

        public SerialPort Port { get; private set; }
    }
}
