/*
 * Drives the serial link to the instrument through the terminal control's scripting object and
 * connects the setup tab to it. Incoming text reaches WriteData, which buffers it, splits it into
 * lines, logs each line to LogFileStream while logging is on, and hands non-empty lines to
 * ProcessLineData unless a calibration is running. Request/response traffic goes through
 * SendCommand: it turns off the terminal's automatic processing, sends the command, reads one
 * brace-delimited reply, then turns processing back on. The checkbox handlers send show/hide or
 * numbered display commands, chosen by TriSonicaVersion, and keep the matching SonicData Present
 * flags in step, while SettingCommandActive holds back the device traffic. Defining DEBUG at the
 * top keeps the Debug.WriteLine traces in every build of this file.
 */
#define DEBUG

namespace Trisonica
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using Rebex.TerminalEmulation;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Local File Open / Close

        /// <summary>
        /// Creates the log file and truncates any existing file of that name. The file is opened
        /// for exclusive asynchronous writing with a buffer of SonicProcessedDataSize bytes. On
        /// failure the user sees a message and LogFileStream keeps whatever value it had. WriteData
        /// writes to LogFileStream whenever LoggingActive is set, so logging should only be
        /// switched on after this call has succeeded.
        /// </summary>
        private void OpenLogFile(string Filename)
        {
            try
            {
                LogFileStream = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.None, SonicProcessedDataSize, true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Cannot Create File!", "File Creation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Every exception from Close is swallowed, including the NullReferenceException raised
        /// when LogFileStream was never assigned, so this can be called whether or not a file is
        /// open.
        /// </summary>
        private void CloseLogFile()
        {
            try
            {
                LogFileStream.Close();
            }
            catch
            {
            }
        }
        #endregion
        #region UART Communications
        /// <summary>
        /// Receives raw text in chunks of any size and rebuilds complete lines in received_data. A
        /// partial trailing line stays buffered until a later chunk brings its newline. Example:
        /// the chunks "S 1.2" and then "3\nT 2" give the single line "S 1.23" and leave "T 2"
        /// waiting.
        /// </summary>
        private void WriteData(string text)
        {
            // During a calibration, any chunk that contains ">" is answered at once with an exit
            // command, before the text is split into lines. Because the check runs on the raw
            // chunk, the prompt is seen even when no newline follows it.
            if (CalibrationInProgress)
            {
                if (text.Contains(">"))
                {
                    // This 10 ms pause and the 10 ms pause inside SendExitBare hold up this call
                    // for about 20 ms before buffering continues.
                    Thread.Sleep(10);
                    this.SendExitBare();
                }
            }
            // received_data persists between calls. After the loop below it holds only the text
            // after the last newline, because every complete line is removed from it.
            received_data += text;

            // Process complete sentances
            int eol = received_data.IndexOf('\n');
            // Each pass takes the text before the first '\n' as a line, then removes that line and
            // its newline from the buffer. The loop ends when no newline is left. A line keeps any
            // trailing '\r', because only '\n' is stripped.
            while (eol >= 0)
            {
                string line = received_data.Substring(0, eol);
                if(LoggingActive)
                {
                    // The write is started but not awaited. Its byte count is line.Length + 1
                    // because ASCII encoding gives one byte per character and the newline removed
                    // by the split is added back. Lines are logged whether or not a calibration is
                    // running.
                    LogFileStream.WriteAsync(ASCIIEncoding.ASCII.GetBytes(line + "\n"),0,line.Length + 1);
                }
                if ( CalibrationInProgress)
                {
                    // A line containing "xit\r" matches the "exit\r" text that SendExitBare sends.
                    // Seeing it clears the flag, so the lines that follow are passed to
                    // ProcessLineData again.
                    if ( line.Contains("xit\r"))
                    {
                        CalibrationInProgress = false;
                    }
                    // Don't process individual lines when calibration is ongoing
                }
                else
                {
                    // An eol of zero means an empty line, where the buffer began with '\n'. Such a
                    // line is logged above but not passed to ProcessLineData. A line made only of
                    // "\r" has eol 1 and is still passed on.
                    if ( eol > 0 )
                        this.ProcessLineData(line);
                }
                // Removing eol + 1 characters drops the line and its newline. For "ab\ncd", eol is
                // 2, three characters are removed and "cd" remains.
                received_data = received_data.Remove(0, eol + 1);
                eol = received_data.IndexOf('\n');
            }
        }

        /// <summary>
        /// General get data response routine
        /// </summary>
        /// <param name="text">Command to Send</param>
        /// <param name="Delay">Requested time in ms</param>
        /// <returns>Data from Command</returns>
        public string SendCommand(string text, int Delay)
        {
            // Returns the text of the first reply that is enclosed in braces, or an empty string
            // when no opening brace arrives. i counts the failed waits for that opening brace.
            int i;
            int TimeoutCount;
            string rValue;
            string rData;

            // Disable Auto Processing of raw data from the serial port
            this.DisableTerminalAutomaticProcessing();

            // Send the text as a character
            foreach (char c in text)
            {
                // Characters go out one at a time with a 1 ms sleep after each, so a command of n
                // characters takes at least n milliseconds to send. A send failure is shown to the
                // user and the remaining characters are still sent.
                string SendText = c.ToString();
                try
                {
                    this.terminalControl.Scripting.Send(SendText);
                }
                catch (TerminalException te)
                {
                    System.Windows.MessageBox.Show(te.Message);
                }
                System.Threading.Thread.Sleep(1);
            }

            Debug.WriteLine("SendCommand: " + text);

            // Receive Time out as set: 100 ms ( Keep Short as no response is valid ), or the caller's
            bool StartFound = false;
            // The wait for "{" uses whatever Scripting.Timeout is current. That is normally 100
            // ms, as this method and IsStreamingData leave it, or the caller's value when called
            // through the three-argument overload. The check i++ >= 10 first succeeds on the
            // eleventh failure. With 100 ms timeouts the method therefore gives up after about 1.1
            // s and returns an empty string. That result is indistinguishable from an empty reply.
            for (i = 0; (StartFound == false) ;)
            {
                // Get response if returned
                try
                {
                    // The result of this ReadUntil is not kept, so any text that arrived before
                    // the first "{", such as streamed data lines, is dropped.
                    this.terminalControl.Scripting.ReadUntil("{");
                    StartFound = true;
                }
                catch (TerminalException te)
                {
                    if (te.Status == TerminalExceptionStatus.Timeout)
                    {
                        // A Timeout status means nothing arrived in time. Any other terminal
                        // status is only logged, and it counts toward the same limit of eleven
                        // failures.
                        Debug.WriteLine(text + "Command Start Timeout " + i.ToString());
                    }
                    else
                    {
                        Debug.WriteLine(text + " Unknown Exception " + te.Message);
                    }
                    if ( i++ >= 10)
                    {
                        // Automatic processing is turned back on before this early return, as on
                        // the normal path. Scripting.Timeout is left as it was here, whereas the
                        // normal path resets it to 100 ms.
                        this.EnableTerminalAutomaticProcessing();
                        return ("");
                    }
                }
            }

            // Set time out as to remaining portion of data should appear quickly
            this.terminalControl.Scripting.Timeout = Delay;

            // Wait finding either a Start or an end
            rValue = "";
            // From here on, Delay (in milliseconds) is the timeout for each chunk of the reply
            // body, not for the whole reply. A long reply that keeps arriving can therefore take
            // longer than Delay in total.
            try
            {
                // NestCount starts at 1 because the opening brace was already consumed above. Each
                // chunk ends at the next "{" or "}" and moves the count up or down, so nested
                // objects are read whole. Example: the body "a{b}c}" arrives as "a{" (count 2),
                // then "b}" (count 1), then "c}" (count 0). The last three characters of the
                // gathered text are then cut off.
                int NestCount = 1;
                while (NestCount > 0)
                {
                    string data = terminalControl.Scripting.ReadUntil(new ScriptEvent("{"), new ScriptEvent("}"));
                    rValue += data;
                    if (data.EndsWith("{"))
                    {
                        NestCount++;
                    }
                    else if (data.EndsWith("}"))
                    {
                        NestCount--;
                    }
                }

                // Remove the Full Ending "}\r\n" from data
                rValue = rValue.Remove(rValue.Length - 3, 3);
            }
            catch (TerminalException te)
            {
                // A timeout in the middle of the body is not reported, and it skips the
                // three-character trim, so the partial text gathered so far is returned. Other
                // terminal errors are shown together with the command text, and the partial text
                // is likewise returned.
                if (te.Status != TerminalExceptionStatus.Timeout)
                {
                    System.Windows.MessageBox.Show(te.Message + "\r\n\r\n" + text, "ReadUntil(\"}\"");
                }
            }

            // Remove Left Over Data from receive buffer
            rData = this.terminalControl.Scripting.ReceivedData;

            // Re-enable Auto processing of raw data from the serial port
            this.EnableTerminalAutomaticProcessing();

            // Clean up Timeout
            this.terminalControl.Scripting.Timeout = 100;

            // Before returning, Scripting.Timeout is set to 100 ms whatever it was on entry. The
            // three-argument overload then restores its own saved value on top of this.
            return (rValue);
        }

        /// <summary>
        /// Runs the two-argument form with Timeout in force for the wait on the opening brace.
        /// Afterwards it puts back the timeout that was current on entry, which replaces the 100 ms
        /// that the inner call leaves behind.
        /// </summary>
        public string SendCommand(string text, int Timeout, int Delay)
        {
            int originalTimeout = this.terminalControl.Scripting.Timeout;

            // Change Timeout
            this.terminalControl.Scripting.Timeout = Timeout;

            string rValue = SendCommand(text, Delay);

            this.terminalControl.Scripting.Timeout = originalTimeout;

            return (rValue);
        }

        public string SendCommand(string text)
        {
            // The body is read with a 10 ms timeout per chunk. Any gap of more than 10 ms inside
            // the reply ends the read with the text gathered so far.
            string rValue = SendCommand(text, 10);
            return (rValue);
        }

        /// <summary>
        /// Raises debug mode, runs the command, then lowers the mode according to TriSonicaUserMode
        /// as it was on entry. From UserMode it calls SetFactoryMode(false), and from FactoryMode
        /// it calls SetDebugMode(false). For any other mode nothing is called after the command.
        /// The mode is read before SetDebugMode(true) runs, so the step that lowers it is chosen
        /// from the entry state.
        /// </summary>
        public string SendEscalatedCommand(string text)
        {
            MainWindow.TriSonicaUserModeEnum SendMode = TriSonicaUserMode;

            SetDebugMode(true);
            string rValue = SendCommand(text);

            switch (SendMode)
            {
                case MainWindow.TriSonicaUserModeEnum.UserMode:
                    SetFactoryMode(false);
                    break;

                case MainWindow.TriSonicaUserModeEnum.FactoryMode:
                    SetDebugMode(false);
                    break;
            }
            return (rValue);
        }

        /// <summary>
        /// Uses the same raise-and-lower sequence as the one-argument form. The command goes
        /// through the three-argument SendCommand with the caller's timeout for the start and the
        /// caller's delay for the body.
        /// </summary>
        public string SendEscalatedCommand(string text, int Timeout, int Delay)
        {
            MainWindow.TriSonicaUserModeEnum SendMode = TriSonicaUserMode;

            SetDebugMode(true);
            string rValue = SendCommand(text, Timeout, Delay);

            switch (SendMode)
            {
                case MainWindow.TriSonicaUserModeEnum.UserMode:
                    SetFactoryMode(false);
                    break;

                case MainWindow.TriSonicaUserModeEnum.FactoryMode:
                    SetDebugMode(false);
                    break;
            }
            return (rValue);
        }

        /// <summary>
        /// For Check of data stream
        /// </summary>
        public bool IsStreamingData()
        {
            // With automatic processing off, waits up to 5 s for a newline. A newline within that
            // time is taken as a sign that data is streaming. A terminal error other than a
            // timeout also leaves the result false. The timeout is left at 100 ms afterwards,
            // whatever it was on entry.
            bool rValue = false;

            // Disable Auto Processing of raw data from the serial port
            this.DisableTerminalAutomaticProcessing();

            // Check if Value is returned in the specified delay
            this.terminalControl.Scripting.Timeout = 5000;
            try
            {
                this.terminalControl.Scripting.WaitFor("\n");
                rValue = true;
            }
            catch (TerminalException te)
            {
                if (te.Status == TerminalExceptionStatus.Timeout)
                {
                    rValue = false;
                }
            }

            // Re-enable Auto processing of raw data from the serial port
            this.EnableTerminalAutomaticProcessing();

            this.terminalControl.Scripting.Timeout = 100;

            return (rValue);
        }

        /// <summary>
        /// Sends "exit\r" with automatic processing off, then lets the terminal handle 10 ms of
        /// incoming traffic through Process(10) before turning processing back on. Terminal errors
        /// are shown to the user rather than thrown.
        /// </summary>
        public void SendExit()
        {
            this.DisableTerminalAutomaticProcessing();
            try
            {
                this.terminalControl.Scripting.Send("exit\r");
                this.terminalControl.Scripting.Process(10);
            }
            catch (TerminalException te)
            {
                System.Windows.MessageBox.Show(te.Message);
            }
            this.EnableTerminalAutomaticProcessing();
        }
        /// <summary>
        /// WriteData calls this form during a calibration. It sends without toggling automatic
        /// processing and without catching errors, so a TerminalException passes up to WriteData's
        /// caller.
        /// </summary>
        public void SendExitBare()
        {
            this.terminalControl.Scripting.Send("exit\r");
            Thread.Sleep(10);
        }

        // Sent from the command menu, with automatic processing left on, so that WriteData sees the closing prompt and ends the calibration
        public void SendCalibrateCommand(double Temperature, double Humidity)
        {
            // Ctrl-C and the 250 ms pause come before CalibrationInProgress is set. A ">" that
            // arrives during those 250 ms therefore does not trigger an exit in WriteData.
            SendCtrlC();
            Thread.Sleep(250);
            // The flag is set before the command is sent, so WriteData handles the calibration's
            // output from its first chunk. During the calibration, lines are only logged, and the
            // first chunk containing ">" triggers the exit.
            CalibrationInProgress = true;
            // The invariant culture keeps "." as the decimal separator whatever the machine's
            // locale. For example, 21.5 and 40 become "calibrate 21.5 40\r", whereas a comma
            // locale would write 21.5 as "21,5".
            this.terminalControl.Scripting.Send("calibrate " + Temperature.ToString(CultureInfo.InvariantCulture) + " " + Humidity.ToString(CultureInfo.InvariantCulture) + "\r");
            Thread.Sleep(10);
        }

        public void SendResetCommand()
        {
            // The reset command is sent without waiting for a reply, and only a 50 ms pause
            // follows it.
            this.terminalControl.Scripting.Send("{systemreset}");
            Thread.Sleep(50);
        }

        public void SendCtrlC()
        {
            // Sends Control+C as a key press through the terminal rather than as text characters.
            this.terminalControl.Scripting.Send(ConsoleKey.C, ConsoleModifiers.Control);
        }

        public bool SendUpdateFile(string Filename)
        {
            return (false);
        }
        #endregion

        /// <summary>
        /// Clearing SettingCommandActive means that checkbox changes from here on send their
        /// commands to the device. Outside Engineering mode this hides several controls: the
        /// per-path speed-of-sound, air-speed, count and move boxes in both the plain and tagged
        /// columns, the status boxes, the column labels, and the Kalman and movement controls. The
        /// Factory check is separate, so Factory mode hides the gain, distance and offset groups as
        /// well. Controls are only ever hidden here, never shown again.
        /// </summary>
        private void InitializeSetupTab()
        {
            SettingCommandActive = false;
            if (OperatingMode != OperatingModeEnum.Engineering)
            {
                checkBoxSpeedofSoundPathA.Visibility = System.Windows.Visibility.Hidden;
                checkBoxSpeedofSoundPathB.Visibility = System.Windows.Visibility.Hidden;
                checkBoxSpeedofSoundPathC.Visibility = System.Windows.Visibility.Hidden;
                checkBoxSpeedofSoundPathD.Visibility = System.Windows.Visibility.Hidden;
                checkBoxAirSpeedPathA.Visibility = System.Windows.Visibility.Hidden;
                checkBoxAirSpeedPathB.Visibility = System.Windows.Visibility.Hidden;
                checkBoxAirSpeedPathC.Visibility = System.Windows.Visibility.Hidden;
                checkBoxAirSpeedPathD.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath0Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath1Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath2Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath3Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath4Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath5Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath6Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath7Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath0Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath1Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath2Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath3Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath4Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath5Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath6Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxPath7Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxStatus.Visibility = System.Windows.Visibility.Hidden;

                checkBoxTaggedSpeedofSoundPathA.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedSpeedofSoundPathB.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedSpeedofSoundPathC.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedSpeedofSoundPathD.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedAirSpeedPathA.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedAirSpeedPathB.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedAirSpeedPathC.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedAirSpeedPathD.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath0Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath1Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath2Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath3Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath4Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath5Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath6Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath7Counts.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath0Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath1Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath2Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath3Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath4Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath5Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath6Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedPath7Move.Visibility = System.Windows.Visibility.Hidden;
                checkBoxTaggedStatus.Visibility = System.Windows.Visibility.Hidden;

                labelTagEnabled2.Visibility = System.Windows.Visibility.Hidden;
                labelParamEnabled2.Visibility = System.Windows.Visibility.Hidden;

                checkBoxKalman.Visibility = System.Windows.Visibility.Hidden;
                labelMovementBox.Visibility = System.Windows.Visibility.Hidden;
                comboBoxMoveValue.Visibility = System.Windows.Visibility.Hidden;
                labelKalman.Visibility = System.Windows.Visibility.Hidden;
            }
            if (OperatingMode == OperatingModeEnum.Factory)
            {
                groupBoxGain.Visibility = System.Windows.Visibility.Hidden;
                groupBoxDistance.Visibility = System.Windows.Visibility.Hidden;
                groupBoxOffset.Visibility = System.Windows.Visibility.Hidden;
            }
            // Whatever the mode, the program-update label and progress bar are hidden, and the bar
            // is also disabled.
            labelProgressUpdateFile.Visibility = System.Windows.Visibility.Hidden;
            progressBarProgramUpdate.Visibility = System.Windows.Visibility.Hidden;
            progressBarProgramUpdate.IsEnabled = false;
        }

        /// <summary>
        /// Spends up to 5 s checking for streamed lines, and sends exit only when none arrive.
        /// Settings are then read through the JSON path when Test_JSON_Present reports true, and
        /// through the older path otherwise. When this runs from the UI handlers below, the window
        /// does not respond during these waits.
        /// </summary>
        public void UpdateSettings()
        {
            if ( !IsStreamingData())
            {
                SendExit();
            }

            if (Test_JSON_Present())
            {
                UpdateJSONSettings();
            }
            else
            {
                UpdateTriSonicaSettings();
            }
        }

        private void Port_comboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, for example after a failed open resets
            // it below. The guard stops that change from opening a port.
            if (Port_comboBox.SelectedIndex >= 0)
            {
                // The current port is closed before a new one is opened, so a failed open leaves
                // no port open.
                CloseTerminalWindowSerialPort();
                string Port = Port_comboBox.SelectedItem.ToString();
                // Convert.ToInt32 throws FormatException if the baud text is not a number, and
                // nothing catches it here.
                int Baud = Convert.ToInt32(Baud_comboBox.Text);
                Parity p;
                // Parity index 1 maps to Even and 2 to Odd. Anything else, including 0 or no
                // selection at all, maps to None.
                switch (Parity_comboBox.SelectedIndex)
                {
                    case 1:
                        p = Parity.Even;
                        break;

                    case 2:
                        p = Parity.Odd;
                        break;

                    default:
                        p = Parity.None;
                        break;
                }
                if (OpenTerminalWindowSerialPort(Port, Baud, p))
                {
                    // open Settings button on main page
                    SettingsButton.IsEnabled = true;

                    // Settings are read as soon as the port opens. This is where the streaming
                    // check and the settings reads first run.
                    UpdateSettings();
                }
                else
                {
                    // Resetting to -1 raises SelectionChanged again, which the guard at the top
                    // ignores. It also leaves the box blank, so picking the same port again counts
                    // as a new selection and retries the open.
                    Port_comboBox.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Rebuilds the port list each time the box is pressed, before its drop-down opens, so
        /// ports added or removed since the last press are listed.
        /// </summary>
        private void Port_comboBox_PreviewMouseDown(
        object sender,
        System.Windows.Input.MouseButtonEventArgs e)
        {
            Port_comboBox.Items.Clear();
            PopulateCOMPortBox();
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateSettings();
        }

        /// <summary>
        /// Each show/hide handler pairs a device command with a SonicData Present flag. At
        /// TriSonicaVersion 1.2 or above the named "{show X}" form is used, and below it the
        /// numbered "{display n enable}" form. The reply from SendCommand is not checked, so the
        /// flag follows the checkbox rather than the device.
        /// </summary>
        private void checkBoxWindSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show S}");
                }
                else
                {
                    SendCommand("{display 1 enable}");
                }
            }
            // Present is set outside the guard, so SonicData matches the checkbox even while
            // SettingCommandActive holds back the command.
            SonicData.S.Present = true;
        }

        /// <summary>
        /// Mirrors the checked handler, sending hide or disable and clearing Present. The checked
        /// and unchecked pairs below follow this same shape, each with its own command name,
        /// display number and SonicData field.
        /// </summary>
        private void checkBoxWindSpeed_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide S}");
                }
                else
                {
                    SendCommand("{display 1 disable}");
                }
            }
                SonicData.S.Present = false;
        }

        private void checkBoxWindSpeed2D_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show S2D}");
                }
                else
                {
                    SendCommand("{display 2 enable}");
                }
            }
                SonicData.S2D.Present = true;
        }

        private void checkBoxWindSpeed2D_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide S2D}");
                }
                else
                {
                    SendCommand("{display 2 disable}");
                }
            }
                SonicData.S2D.Present = false;
        }

        private void checkBoxWindDirectionTheta_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show D}");
                }
                else
                {
                    SendCommand("{display 3 enable}");
                }
            }
                SonicData.DTheta.Present = true;
        }

        private void checkBoxWindDirectionTheta_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide D}");
                }
                else
                {
                    SendCommand("{display 3 disable}");
                }
            }
                SonicData.DTheta.Present = false;
        }

        private void checkBoxWindDirectionPhi_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show DV}");
                }
                else
                {
                    SendCommand("{display 4 enable}");
                }
            }
                SonicData.DPhi.Present = true;
        }

        private void checkBoxWindDirectionPhi_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide DV}");
                }
                else
                {
                    SendCommand("{display 4 disable}");
                }
            }
                SonicData.DPhi.Present = false;
        }

        private void checkBoxUAxis_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show U}");
                }
                else
                {
                    SendCommand("{display 5 enable}");
                }
            }
                SonicData.U.Present = true;
        }

        private void checkBoxUAxis_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide U}");
                }
                else
                {
                    SendCommand("{display 5 disable}");
                }
            }
                SonicData.U.Present = false;
        }

        private void checkBoxVAxis_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show V}");
                }
                else
                {
                    SendCommand("{display 6 enable}");
                }
            }
                SonicData.V.Present = true;
        }

        private void checkBoxVAxis_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide V}");
                }
                else
                {
                    SendCommand("{display 6 disable}");
                }
            }
                SonicData.V.Present = false;
        }

        private void checkBoxWAxis_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show W}");
                }
                else
                {
                    SendCommand("{display 7 enable}");
                }
            }
                SonicData.W.Present = true;
        }

        private void checkBoxWAxis_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide W}");
                }
                else
                {
                    SendCommand("{display 7 disable}");
                }
            }
                SonicData.W.Present = false;
        }

        private void checkBoxSonicTemp_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show T}");
                }
                else
                {
                    SendCommand("{display 8 enable}");
                }
            }
            SonicData.T.Present = true;
        }

        private void checkBoxSonicTemp_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide T}");
                }
                else
                {
                    SendCommand("{display 8 disable}");
                }
            }
                SonicData.T.Present = false;
        }

        private void checkBoxSpeedofSound_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    // This field is shown and hidden by the name "Cs", while its flag is
                    // SonicData.C.
                    SendCommand("{show Cs}");
                }
                else
                {
                    SendCommand("{display 9 enable}");
                }
            }
            SonicData.C.Present = true;
        }

        private void checkBoxSpeedofSound_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide Cs}");
                }
                else
                {
                    SendCommand("{display 9 disable}");
                }
            }
            SonicData.C.Present = false;
        }

        private void checkBoxRHTempSensor_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show RHTemp}");
                }
                else
                {
                    SendCommand("{display 10 enable}");
                }
            }
            SonicData.TRH_Temp.Present = true;
        }

        private void checkBoxRHTempSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide RHTemp}");
                }
                else
                {
                    SendCommand("{display 10 disable}");
                }
            }
                SonicData.TRH_Temp.Present = false;
        }

        private void checkBoxRHSensor_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show RH}");
                }
                else
                {
                    SendCommand("{display 11 enable}");
                }
            }
                SonicData.TRH_Humidity.Present = true;
        }

        private void checkBoxRHSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide RH}");
                }
                else
                {
                    SendCommand("{display 11 disable}");
                }
            }
                SonicData.TRH_Humidity.Present = false;
        }


        /// <summary>
        /// Below version 1.2 there is no command for this field. The user gets a message instead,
        /// but Present is still set, so the flag follows the checkbox even though nothing was sent.
        /// </summary>
        private void checkBoxHumidity_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show H}");
                }
                else
                {
                    MessageBox.Show("Feature Not Implemented for this version of TriSonica", "No Implemented");
                }
            }
                SonicData.Humidity.Present = true;
        }

        /// <summary>
        /// Mirrors the checked handler: below 1.2 the message is shown and Present is still
        /// cleared.
        /// </summary>
        private void checkBoxHumidity_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide H}");
                }
                else
                {
                    MessageBox.Show("Feature Not Implemented for this version of TriSonica", "No Implemented");
                }
            }
                SonicData.Humidity.Present = false;
        }

        /// <summary>
        /// Dew point has no pre-1.2 command and no message either, so below 1.2 only the Present
        /// flag changes.
        /// </summary>
        private void checkBoxDewPoint_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show DP}");
                }
            }
                SonicData.DewPoint.Present = true;
        }

        private void checkBoxDewPoint_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide DP}");
                }
            }
                SonicData.DewPoint.Present = false;
        }

        private void checkBoxPressureTemp_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show PTemp}");
                }
                else
                {
                    SendCommand("{display 12 enable}");
                }
            }
                SonicData.PressureTemp.Present = true;
        }

        private void checkBoxPressureTemp_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide PTemp}");
                }
                else
                {
                    SendCommand("{display 12 disable}");
                }
            }
                SonicData.PressureTemp.Present = false;
        }

        private void checkBoxPressureSensor_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show P}");
                }
                else
                {
                    SendCommand("{display 13 enable}");
                }
            }
                SonicData.Pressure.Present = true;
        }

        private void checkBoxPressureSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide P}");
                }
                else
                {
                    SendCommand("{display 13 disable}");
                }
            }
                SonicData.Pressure.Present = false;
        }

        /// <summary>
        /// Air density behaves like dew point: below 1.2 only the local flag changes.
        /// </summary>
        private void checkBoxAirDensity_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show Density}");
                }
            }
                SonicData.AirDensity.Present = true;
        }

        private void checkBoxAirDensity_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide Density}");
                }
            }
                SonicData.AirDensity.Present = false;
        }

        /// <summary>
        /// A single "{show accel}" covers all three axes, and it is sent for every version with no
        /// version check. The three Present flags and the X, Y and Z checkboxes follow the parent
        /// box whether or not the command was sent.
        /// </summary>
        private void checkBoxLevelSensor_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
                this.SendCommand("{show accel}");
            SonicData.Level_X.Present = true;
            SonicData.Level_Y.Present = true;
            SonicData.Level_Z.Present = true;
            checkBoxLevelX.IsChecked = true;
            checkBoxLevelY.IsChecked = true;
            checkBoxLevelZ.IsChecked = true;
        }

        /// <summary>
        /// Mirrors the checked handler: one "{hide accel}", then all three axis flags and boxes are
        /// cleared.
        /// </summary>
        private void checkBoxLevelSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
                this.SendCommand("{hide accel}");
            SonicData.Level_X.Present = false;
            SonicData.Level_Y.Present = false;
            SonicData.Level_Z.Present = false;
            checkBoxLevelX.IsChecked = false;
            checkBoxLevelY.IsChecked = false;
            checkBoxLevelZ.IsChecked = false;
        }

        private void checkBoxTiltSensor_Checked(object sender, RoutedEventArgs e)
        {
            // Only the SendCommand call is governed by this if. Despite their indentation, the
            // lines below always run, so the pitch and roll flags and boxes follow the parent
            // checkbox even while SettingCommandActive is set.
            if (!SettingCommandActive)
                this.SendCommand("{show tilt}");
                SonicData.Pitch.Present = true;
                SonicData.Roll.Present = true;
                checkBoxPitch.IsChecked = true;
                checkBoxRoll.IsChecked = true;
        }

        private void checkBoxTiltSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            // As in the checked handler, only the hide command depends on the guard, and the flags
            // and boxes are always cleared.
            if (!SettingCommandActive)
                this.SendCommand("{hide tilt}");
                SonicData.Pitch.Present = false;
                SonicData.Roll.Present = false;
                checkBoxPitch.IsChecked = false;
                checkBoxRoll.IsChecked = false;
        }

        /// <summary>
        /// Compass temperature uses display number 19 below version 1.2 and the named CTemp form at
        /// 1.2 or above.
        /// </summary>
        private void checkBoxCompassTemp_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show CTemp}");
                }
                else
                {
                    SendCommand("{display 19 enable}");
                }
            }
                SonicData.CompassTemp.Present = true;
        }

        private void checkBoxCompassTemp_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide CTemp}");
                }
                else
                {
                    SendCommand("{display 19 disable}");
                }
            }
                SonicData.CompassTemp.Present = false;
        }

        private void checkBoxCompassSensor_Checked(object sender, RoutedEventArgs e)
        {
            // As with the level sensor, one command covers the compass, and only that call depends
            // on the guard. All three axis flags and the magnetic X, Y and Z boxes follow the
            // parent box.
            if (!SettingCommandActive)
                this.SendCommand("{show compass}");
                SonicData.Compass_X.Present = true;
                SonicData.Compass_Y.Present = true;
                SonicData.Compass_Z.Present = true;
                checkBoxMagneticX.IsChecked = true;
                checkBoxMagneticY.IsChecked = true;
                checkBoxMagneticZ.IsChecked = true;
        }


        private void checkBoxCompassSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors the checked handler: one "{hide compass}", then all three axis flags and
            // boxes are cleared.
            if (!SettingCommandActive)
                this.SendCommand("{hide compass}");
                SonicData.Compass_X.Present = false;
                SonicData.Compass_Y.Present = false;
                SonicData.Compass_Z.Present = false;
                checkBoxMagneticX.IsChecked = false;
                checkBoxMagneticY.IsChecked = false;
                checkBoxMagneticZ.IsChecked = false;
        }

        /// <summary>
        /// Compass heading uses display number 23 below version 1.2.
        /// </summary>
        private void checkBoxCompassHeading_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show Heading}");
                }
                else
                {
                    SendCommand("{display 23 enable}");
                }
            }
                SonicData.Compass_Heading.Present = true;
        }

        private void checkBoxCompassHeading_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide Heading}");
                }
                else
                {
                    SendCommand("{display 23 disable}");
                }
            }
                SonicData.Compass_Heading.Present = false;
        }

        /// <summary>
        /// True heading has no pre-1.2 command, so below 1.2 only the local flag changes.
        /// </summary>
        private void checkBoxTrueHeading_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{show TrueHead}");
                }
            }
                SonicData.Compass_TrueHeading.Present = true;
        }

        private void checkBoxTrueHeading_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{hide TrueHead}");
                }
            }
                SonicData.Compass_TrueHeading.Present = false;
        }

        /// <summary>
        /// Ticks all eight per-path count boxes first, then sends one "{show counts}" for the whole
        /// group. Unlike the handlers above, no SonicData flag is changed here.
        /// </summary>
        private void checkBoxPathCounts_Checked(object sender, RoutedEventArgs e)
        {
            checkBoxPath0Counts.IsChecked = true;
            checkBoxPath1Counts.IsChecked = true;
            checkBoxPath2Counts.IsChecked = true;
            checkBoxPath3Counts.IsChecked = true;
            checkBoxPath4Counts.IsChecked = true;
            checkBoxPath5Counts.IsChecked = true;
            checkBoxPath6Counts.IsChecked = true;
            checkBoxPath7Counts.IsChecked = true;
            if (!SettingCommandActive)
                this.SendCommand("{show counts}");
        }

        /// <summary>
        /// Clears all eight per-path count boxes, then sends one "{hide counts}" unless
        /// SettingCommandActive holds it back.
        /// </summary>
        private void checkBoxPathCounts_Unchecked(object sender, RoutedEventArgs e)
        {
            checkBoxPath0Counts.IsChecked = false;
            checkBoxPath1Counts.IsChecked = false;
            checkBoxPath2Counts.IsChecked = false;
            checkBoxPath3Counts.IsChecked = false;
            checkBoxPath4Counts.IsChecked = false;
            checkBoxPath5Counts.IsChecked = false;
            checkBoxPath6Counts.IsChecked = false;
            checkBoxPath7Counts.IsChecked = false;
            if (!SettingCommandActive)
                this.SendCommand("{hide counts}");
        }

    }
}
