/*
 * Updates the TriSonica's firmware and loads the device's JSON settings into the settings controls
 * of the main window. For an update, UpdateButton_Click checks the chosen .bin path, reads the
 * current settings, and hands the path to a new BackgroundWorker. YModemProgressStateChanged turns
 * transfer states into progress reports through TriSonicaFileUpdateBackgroundWorker. When the
 * worker finishes without TransferError, the completion handler writes the settings back, saves
 * them, resets the device and reads them again. UpdateJSONSettings sends {settings}, walks the
 * "Settings" object and passes each known property to a parser that fills text boxes and check
 * boxes, with SettingCommandActive set for the whole exchange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Windows.Forms.DataVisualization.Charting;

using Rebex.TerminalEmulation;
using Newtonsoft.Json.Linq;

namespace Trisonica
{
    public partial class MainWindow : Window
    {

        #region BackgroundWorkerThread

        /// <summary>
        /// Runs when the update worker ends, and is raised on the thread that started it, so its
        /// Thread.Sleep calls hold up that thread for about five seconds. Only when TransferError
        /// is false does it write the settings to the device, send {nvwrite}, wait, send
        /// {systemreset}, wait again and read the settings afresh. The progress bar and its label
        /// are hidden whatever the transfer's outcome.
        /// </summary>
        void TriSonicaFileUpdate_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            if (!TransferError)
            {
                // Waits two seconds after the transfer before the first settings command goes out.
                Thread.Sleep(2000);
                WriteSettingsToTriSonica();
                SendCommand("{nvwrite}");
                // One second passes between {nvwrite} and {systemreset}, and two more before the
                // settings are read again.
                Thread.Sleep(1000);
                SendCommand("{systemreset}");
                Thread.Sleep(2000);
                UpdateSettings();
            }

            // Runs for both outcomes, so a failed transfer still leaves the progress controls
            // hidden and disabled.
            progressBarProgramUpdate.IsEnabled = false;
            progressBarProgramUpdate.Visibility = Visibility.Hidden;
            labelProgressUpdateFile.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Maps each YModem transfer state to a ReportProgress call, and ignores any state not
        /// listed. Starting reports 0, and Completing and Completed both report 100, whatever the
        /// percentage in the event. The text shown with Transferring and Completing is the
        /// percentage formatted with no decimals.
        /// </summary>
        void YModemProgressStateChanged(object s, FileTransferProgressChangedEventArgs e)
        {

            switch (e.State)
            {

                case FileTransferProgressState.Starting:
                    TriSonicaFileUpdateBackgroundWorker.ReportProgress(0, "Sending:" + e.FileName);
                    break;

                case FileTransferProgressState.Transferring:
                    // Convert.ToInt32 rounds the percentage to the nearest whole number for the
                    // progress bar, so 37.6 is reported as 38.
                    TriSonicaFileUpdateBackgroundWorker.ReportProgress(Convert.ToInt32(e.ProgressPercentage), e.FileName + " : " + e.ProgressPercentage.ToString("F0") + "%");
                    break;

                case FileTransferProgressState.Completing:
                    TriSonicaFileUpdateBackgroundWorker.ReportProgress(100, e.FileName + " : " + e.ProgressPercentage.ToString("F0") + "%");
                    break;

                case FileTransferProgressState.Completed:
                    TriSonicaFileUpdateBackgroundWorker.ReportProgress(100, "Transfer Complete:" + e.FileName);
                    // Holds the thread that raised the Completed event for half a second after the
                    // final report.
                    Thread.Sleep(500);
                    break;

            }
        }

        /// <summary>
        /// Does nothing when the path box is empty. Any other path must end in ".bin", and EndsWith
        /// is case-sensitive, so "firmware.BIN" gets the invalid file type message. Work starts
        /// only after the user answers Yes to the confirmation box.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (textBoxUpdateFile.Text.Length > 0)
            {
                if (textBoxUpdateFile.Text.EndsWith(".bin"))
                {
                    if (MessageBox.Show("Are you sure?", "Update TriSonica Firmware?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Reads the device's current settings before the transfer begins.
                        UpdateSettings();
                        progressBarProgramUpdate.IsEnabled = true;
                        progressBarProgramUpdate.Visibility = Visibility.Visible;
                        labelProgressUpdateFile.Visibility = Visibility.Visible;

                        // A new worker is made on each confirmed click. WorkerReportsProgress must
                        // be true, or the ReportProgress calls throw InvalidOperationException.
                        // The update path is passed to RunWorkerAsync and reaches the DoWork
                        // handler as its argument.
                        BackgroundWorker TriSonicaFileUpdate;
                        TriSonicaFileUpdate = new BackgroundWorker();
                        TriSonicaFileUpdate.WorkerReportsProgress = true;
                        TriSonicaFileUpdate.DoWork += new DoWorkEventHandler(TriSonicaFileUpdate_DoWork);
                        TriSonicaFileUpdate.ProgressChanged += new ProgressChangedEventHandler(TriSonicaFileUpdate_ProgressChanged);
                        TriSonicaFileUpdate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TriSonicaFileUpdate_RunWorkerCompleted);
                        TriSonicaFileUpdate.RunWorkerAsync(textBoxUpdateFile.Text);
                    }

                }
                else
                {
                    MessageBox.Show("Update file must end in \".bin\"", "Invalid File Type", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        #endregion

        #region JSON_Functions

        #region JSON_Send_Commands
        /// <summary>
        /// Returns the command that JSON_Parse.GetCommand takes out of Input.
        /// </summary>
        public string JSON_Get_Command(string Input)
        {
            JSON_Parse JSON_Command = new JSON_Parse(Input);
            return JSON_Command.GetCommand();
        }
        #endregion

        /// <summary>
        /// The match is exact and case-sensitive: only "Factory" and "Debug" choose those modes.
        /// Any other value, including "factory" or an empty string, sets UserMode.
        /// </summary>
        private void JSONParseMenuMode(string Value)
        {
            switch (Value)
            {
                case "Factory":
                    TriSonicaUserMode = TriSonicaUserModeEnum.FactoryMode;
                    break;

                case "Debug":
                    TriSonicaUserMode = TriSonicaUserModeEnum.DebugMode;
                    break;

                default:
                    TriSonicaUserMode = TriSonicaUserModeEnum.UserMode;
                    break;
            }
        }

        /// <summary>
        /// Input is the text of one JSON property, with its name included. Once wrapped in braces
        /// it parses as an object, and Name looks up that same property inside it. Only "Tagged"
        /// and "Enabled" change a control. "Description", "Tag String", "Decimals" and any unknown
        /// key are read but ignored. A key the object lacks leaves its check box as it was.
        /// </summary>
        private void JSONParseDisplayParameters(string Name, string Input, CheckBox p_Enabled, CheckBox p_Tagged)
        {
            // For example, "S": { "Enabled": true } becomes { "S": { "Enabled": true } }. Without
            // the braces JObject.Parse would reject the text.
            Input = "{" + Input + "}";
            JObject json = JObject.Parse(Input);
            IEnumerable<JProperty> properties = json.Value<JObject>(Name).Properties();

            foreach (JProperty prop in properties)
            {
                switch (prop.Name)
                {
                    case "Description":
                        break;

                    case "Tagged":
                        p_Tagged.IsChecked = (bool)prop.Value;
                        break;

                    case "Tag String":
                        break;

                    case "Decimals":
                        break;

                    case "Enabled":
                        p_Enabled.IsChecked = (bool)prop.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same brace wrap as the per-parameter parser. Each known key under "Display"
        /// names a pair of check boxes, one for enabled and one for tagged. Each matched property's
        /// text is passed on with its name, so that parser can look it up again. Keys not listed
        /// here, and "TrueHead", change no control.
        /// </summary>
        private void JSONParseDisplayMode(string Input)
        {
            Input = "{" + Input + "}";
            JObject json = JObject.Parse(Input);
            IEnumerable<JProperty> properties = json.Value<JObject>("Display").Properties();

            foreach (JProperty prop in properties)
            {
                switch(prop.Name)
                {
                    case "S":
                        // prop.Name and prop.ToString() must describe the same property, because
                        // JSONParseDisplayParameters looks up the name inside the text.
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxWindSpeed, checkBoxTaggedWindSpeed);
                        break;

                    case "S2D":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxWindSpeed2D, checkBoxTaggedWindSpeed2D);
                        break;

                    case "D":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxWindDirectionTheta, checkBoxTaggedWindDirectionTheta);
                        break;

                    case "DV":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxWindDirectionPhi, checkBoxTaggedWindDirectionPhi);
                        break;

                    case "U":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxUAxis, checkBoxTaggedUAxis);
                        break;
                        
                    case "V":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxVAxis, checkBoxTaggedVAxis);
                        break;

                    case "W":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxWAxis, checkBoxTaggedWAxis);
                        break;

                    case "T":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxSonicTemp, checkBoxTaggedSonicTemp);
                        break;

                    case "Cs":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxSpeedofSound, checkBoxTaggedSpeedofSound);
                        break;

                    case "RHTemp":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxRHTempSensor, checkBoxTaggedRHTempSensor);
                        break;

                    case "RH":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxRHSensor, checkBoxTaggedRHSensor);
                        break;

                    case "H":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxHumidity, checkBoxTaggedHumidity);
                        break;

                    case "DP":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxDewPoint, checkBoxTaggedDewPoint);
                        break;

                    case "PTemp":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPressureTemp, checkBoxTaggedPressureTemp);
                        break;

                    case "P":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPressureSensor, checkBoxTaggedPressureSensor);
                        break;

                    case "Density":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxAirDensity, checkBoxTaggedAirDensity);
                        break;

                    case "LevelX":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxLevelX, checkBoxTaggedLevelX);
                        break;

                    case "LevelY":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxLevelY, checkBoxTaggedLevelY);
                        break;

                    case "LevelZ":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxLevelZ, checkBoxTaggedLevelZ);
                        break;

                    case "Pitch":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPitch, checkBoxTaggedPitch);
                        break;

                    case "Roll":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxRoll, checkBoxTaggedRoll);
                        break;

                    case "CTemp":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxMagneticT, checkBoxTaggedMagneticT);
                        break;

                    case "MagX":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxMagneticX, checkBoxTaggedMagneticX);
                        break;

                    case "MagY":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxMagneticY, checkBoxTaggedMagneticY);
                        break;

                    case "MagZ":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxMagneticZ, checkBoxTaggedMagneticZ);
                        break;

                    case "Heading":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxHeading, checkBoxTaggedHeading);
                        break;

                    // Has no check box pair here, so its setting is read and skipped.
                    case "TrueHead":
                        break;

                    case "CsA":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxSpeedofSoundPathA, checkBoxTaggedSpeedofSoundPathA);
                        break;

                    case "CsB":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxSpeedofSoundPathB, checkBoxTaggedSpeedofSoundPathB);
                        break;

                    case "CsC":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxSpeedofSoundPathC, checkBoxTaggedSpeedofSoundPathC);
                        break;

                    case "CsD":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxSpeedofSoundPathD, checkBoxTaggedSpeedofSoundPathD);
                        break;

                    case "WSA":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxAirSpeedPathA, checkBoxTaggedAirSpeedPathA);
                        break;

                    case "WSB":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxAirSpeedPathB, checkBoxTaggedAirSpeedPathB);
                        break;

                    case "WSC":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxAirSpeedPathC, checkBoxTaggedAirSpeedPathC);
                        break;

                    case "WSD":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxAirSpeedPathD, checkBoxTaggedAirSpeedPathD);
                        break;

                    case "Counts0":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath0Counts, checkBoxTaggedPath0Counts);
                        break;

                    case "Counts1":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath1Counts, checkBoxTaggedPath1Counts);
                        break;

                    case "Counts2":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath2Counts, checkBoxTaggedPath2Counts);
                        break;

                    case "Counts3":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath3Counts, checkBoxTaggedPath3Counts);
                        break;

                    case "Counts4":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath4Counts, checkBoxTaggedPath4Counts);
                        break;

                    case "Counts5":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath5Counts, checkBoxTaggedPath5Counts);
                        break;

                    case "Counts6":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath6Counts, checkBoxTaggedPath6Counts);
                        break;

                    case "Counts7":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath7Counts, checkBoxTaggedPath7Counts);
                        break;

                    case "Move0":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath0Move, checkBoxTaggedPath0Move);
                        break;

                    case "Move1":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath1Move, checkBoxTaggedPath1Move);
                        break;

                    case "Move2":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath2Move, checkBoxTaggedPath2Move);
                        break;

                    case "Move3":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath3Move, checkBoxTaggedPath3Move);
                        break;

                    case "Move4":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath4Move, checkBoxTaggedPath4Move);
                        break;

                    case "Move5":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath5Move, checkBoxTaggedPath5Move);
                        break;

                    case "Move6":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath6Move, checkBoxTaggedPath6Move);
                        break;

                    case "Move7":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxPath7Move, checkBoxTaggedPath7Move);
                        break;

                    case "Status":
                        JSONParseDisplayParameters(prop.Name, prop.ToString(), checkBoxStatus, checkBoxTaggedStatus);
                        break;

                }

            }
        }

        /// <summary>
        /// Input is a JSON array of numbers. Elements 0 to 3 fill the four distance boxes, and any
        /// extra elements are ignored. An array shorter than four throws when the missing index is
        /// read, after the earlier boxes are already filled. Six decimals are shown, so 0.1234567
        /// is displayed as "0.123457", with the current culture's decimal separator.
        /// </summary>
        private void JSONParseDistance(string Input)
        {
            IList<double> Distances = JsonConvert.DeserializeObject<IList<double>>(Input);

            textBoxDistance0.Text = Distances[0].ToString("0.000000");
            textBoxDistance1.Text = Distances[1].ToString("0.000000");
            textBoxDistance2.Text = Distances[2].ToString("0.000000");
            textBoxDistance3.Text = Distances[3].ToString("0.000000");
        }
        /// <summary>
        /// Follows the same rules as the distances: at least four numbers, six decimals, and extra
        /// elements ignored.
        /// </summary>
        private void JSONParseOffset(string Input)
        {
            IList<double> Offsets =	JsonConvert.DeserializeObject<IList<double>>(Input);

            textBoxOffset0.Text = Offsets[0].ToString("0.000000");
            textBoxOffset1.Text = Offsets[1].ToString("0.000000");
            textBoxOffset2.Text = Offsets[2].ToString("0.000000");
            textBoxOffset3.Text = Offsets[3].ToString("0.000000");
        }


        /// <summary>
        /// Needs at least eight numbers, one for each gain box, and shows each with three decimals,
        /// so 2.5 is displayed as "2.500".
        /// </summary>
        private void JSONParseDigitalGain(string Input)
        {
            IList<double> Gains = JsonConvert.DeserializeObject<IList<double>>(Input);

            textBoxGain0.Text = Gains[0].ToString("0.000");
            textBoxGain1.Text = Gains[1].ToString("0.000");
            textBoxGain2.Text = Gains[2].ToString("0.000");
            textBoxGain3.Text = Gains[3].ToString("0.000");
            textBoxGain4.Text = Gains[4].ToString("0.000");
            textBoxGain5.Text = Gains[5].ToString("0.000");
            textBoxGain6.Text = Gains[6].ToString("0.000");
            textBoxGain7.Text = Gains[7].ToString("0.000");
        }

        /// <summary>
        /// Wraps the property in braces and looks up "Probe", as the Display parser does. Only
        /// "SampleRate" and "AverageSize" reach the controls. The other listed keys, and any
        /// unknown key, are ignored.
        /// </summary>
        private void JSONParseProbe(string Input)
        {
            Input = "{" + Input + "}";
            JObject json = JObject.Parse(Input);
            IEnumerable<JProperty> properties = json.Value<JObject>("Probe").Properties();

            foreach (JProperty prop in properties)
            {
                switch(prop.Name)
                {
                    case "Mini":
                        break;

                    case "WD540Mode":
                        break;

                    case "SampleRate":
                        // The box shows 1000 divided by the stored value, so 100 gives "10" and 40
                        // gives "25". Because the division is done in double, a stored 0 gives
                        // infinity and throws no exception.
                        double SampleRate = 1000.0 / (double)prop.Value;
                        textBoxSampleRate.Text = SampleRate.ToString();
                        break;

                    case "AverageSize":
                        // Shows the raw JSON token text, so a number is displayed just as the
                        // device sent it.
                        textBoxAverageSize.Text = prop.Value.ToString();
                        break;

                    case "RawAverage":
                        break;

                    case "Kalman Filter Enabled":
                        break;

                    case "RcvWinStart":
                        break;
 
                    case "RcvWinEnd":
                        break;

                    case "TempRH Sensor Enabled":
                        break;

                    case "Pressure Sensor Enabled":
                        break;

                    case "Tilt Sensor Enabled":
                        break;

                    case "Compass Sensor Enabled":
                        break;

                }
            }
        }


        /// <summary>
        /// Asks the device for {settings}, passing 5000 as the second argument to SendCommand, and
        /// fills the settings page from the reply. SettingCommandActive stays true for the whole
        /// exchange and is cleared on each exit: no reply, a reply that is not JSON, or a completed
        /// parse. An empty reply shows a connection error and changes no controls.
        /// </summary>
        public void UpdateJSONSettings()
        {
            SettingCommandActive = true;
            string Response = SendCommand("{settings}", 5000);
            if(Response == "")
            {
                System.Windows.Forms.MessageBox.Show("TriSonica did not respond to commands. Check the connections.", "Connection Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                SettingCommandActive = false;
            }
            else
            {
                JObject json;
                try
                {
                    // Only JsonReaderException is caught here. Any other failure while parsing the
                    // reply leaves SettingCommandActive set.
                    json = JObject.Parse(Response);
                }
                catch (JsonReaderException)
                {
                    SettingCommandActive = false;
                    System.Windows.MessageBox.Show("TriSonica's settings could not be read.", "Settings Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The reply must hold a top-level "Settings" object. "Display" and "Probe" are
                // passed as the whole property text with the name included, because their parsers
                // wrap it and look the name up again. The other entries pass only their value
                // text. Unlisted properties are ignored.
                IEnumerable<JProperty> properties = json.Value<JObject>("Settings").Properties();
                foreach (JProperty prop in properties)
                {
                    switch(prop.Name)
                    {
                        case "MenuMode":
                            JSONParseMenuMode(prop.Value.ToString());
                            break;

                        case "Display":
                            JSONParseDisplayMode(prop.ToString());
                            break;

                        case "Distance":
                            JSONParseDistance(prop.Value.ToString());
                            break;

                        case "Offset":
                            JSONParseOffset(prop.Value.ToString());
                            break;

                        case "Probe":
                            JSONParseProbe(prop.ToString());
                            break;

                        case "Digital Gain":
                            JSONParseDigitalGain(prop.Value.ToString());
                            break;

                        case "Version":
                            UpdateTriSonicaVersion(prop.Value.ToString());
                            break;

                    }

                }
                // The settings page takes its output rate from the data page's text box, not from
                // the JSON reply.
                textBoxSettingsOutputRate.Text = textBoxDataOutputRate.Text;
                // Runs after the loop, so the version shown comes from the {version} command.
                // UpdateTriSonicaVersion is then called again with that label text, so its last
                // input is the command's answer even when the reply included "Version".
                sendVersionCommand();
                UpdateTriSonicaVersion(labelSettingsFWVersion.Content.ToString());
                SettingCommandActive = false;
            }


        }

        // Asks for the firmware version and serial number and shows them ("" when the TriSonica does not answer)
        public void sendVersionCommand()
        {
            // Each query gets 100 as its SendCommand argument. Its reply is reduced to the value
            // part before it is shown on both the settings and main labels.
            string Version = CommandResponseValue(SendCommand("{version}", 100));
            string SerialNumber = CommandResponseValue(SendCommand("{serialnumber}", 100));

            labelSettingsFWVersion.Content = Version;
            labelFWVersion.Content = Version;
            labelSettingsSN.Content = SerialNumber;
            textBoxSerialNumber.Text = SerialNumber;
        }

        // The value in a command response: what follows '=' in its first key=value line, else its first line
        private string CommandResponseValue(string Response)
        {
            // Splitting on both '\r' and '\n' and dropping empty pieces handles CRLF, LF or CR
            // endings alike. For "\r\nkey = abc\r\n" the chosen line is "key = abc", and the
            // result is "abc".
            string[] Lines = Response.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string Line = Lines.FirstOrDefault(l => l.Contains("=")) ?? Lines.FirstOrDefault() ?? "";
            // With no '=' in the line, IndexOf returns -1, so Substring starts at 0 and the whole
            // trimmed line is returned. An empty reply yields "".
            return Line.Substring(Line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sends {json} and counts it as present when the reply lacks the word "Invalid". The
        /// search is case-sensitive, so "invalid" does not count as a refusal. If the first reply
        /// is a refusal, the command is sent once more. JSON_TestResult is set only from a reply
        /// that counts as present. After two refusals it is left as it was and false is returned.
        /// </summary>
        public bool Test_JSON_Present()
        {
            bool JSON_Found = false;
            
            string Response = SendCommand("{json}", 100);
            // fail quickly if invalid query
            int index = Response.IndexOf("Invalid");
            if (index < 0)
            {
                // The reply must deserialize as JSONCmdResponse. Text that is not valid JSON
                // throws out of this method rather than returning false.
                JSON_TestResult = JsonConvert.DeserializeObject<JSONCmdResponse>(Response);
                JSON_Found = true;
            }
            else
            {
                // The retry gets the same 100 argument and the same "Invalid" test as the first
                // try.
                Response = SendCommand("{json}", 100);
                // fail quickly if invalid query
                index = Response.IndexOf("Invalid");
                if (index < 0)
                {
                    JSON_TestResult = JsonConvert.DeserializeObject<JSONCmdResponse>(Response);
                    JSON_Found = true;
                }
            }
            return JSON_Found;
        }

        #endregion
        /// <summary>
        /// Token holds the text fields of a split line. A field counts as on if it contains "1"
        /// anywhere, so "1" and "10" both check the box and "0" clears it. A TaggedPos of 0 means
        /// there is no tagged field, so Tagged is not touched and index 0 can never be a tagged
        /// position.
        /// </summary>
        private void setDisplayCheckBoxes(string[] Token, int EnablePos, int TaggedPos, CheckBox Present, CheckBox Tagged)
        {
            Present.IsChecked = Token[EnablePos].Contains("1");
            if(TaggedPos != 0) Tagged.IsChecked = Token[TaggedPos].Contains("1");
        }
    }
}
