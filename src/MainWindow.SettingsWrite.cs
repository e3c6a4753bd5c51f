/*
 * Turns edits in the main window into brace-wrapped text commands for a TriSonica device, and also
 * uploads a file to it over a serial port. The tag check box handlers and the action buttons send
 * commands through SendCommand, while WriteSettingsToTriSonica replays the whole settings form as
 * one long command sequence between SetDebugMode(true) and SetDebugMode(false). The shared flag
 * SettingCommandActive silences the tag check box handlers, and TriSonicaVersion chooses between
 * per-field and whole-set tag commands. Calibration text boxes mirror each other, and the log
 * button toggles a log file. YModemUploadFile stores the port in the serialPort field and drives
 * the send helpers in a fixed order: header block, numbered data blocks, end-of-transmission byte,
 * then an empty closing block, checking a reply byte along the way.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using WinForms = System.Windows.Forms;
using System.IO.Ports;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Converters;
using System.Windows.Threading;
using System.Windows.Forms;

using System.Windows.Forms.DataVisualization.Charting;

using System.Windows.Shapes;

using CircularGauge;

namespace Trisonica
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {

        /// <summary>
        /// Checking the path B air speed tag box asks the device to tag the WSB field, using the
        /// command form that the firmware version allows.
        /// </summary>
        private void checkBoxTaggedAirSpeedPathB_Checked(object sender, RoutedEventArgs e)
        {
            // While SettingCommandActive is true the handler sends nothing, so changing the box at
            // such a time leaves the device untouched.
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    // On version 1.2 or later a single field can be tagged by name, here "{tag
                    // WSB}". A version of exactly 1.2 satisfies the >= test and takes this branch.
                    SendCommand("{tag WSB}");
                }
                else
                {
                    // Below 1.2 no per-field command is sent; SendTagAllCommand is called instead,
                    // whichever box changed.
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Mirror of the Checked handler, with the same guard and the same version split, but it
        /// sends "{untag WSB}" on 1.2 or later.
        /// </summary>
        private void checkBoxTaggedAirSpeedPathB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag WSB}");
                }
                else
                {
                    // For older firmware, checking and unchecking both end in the same
                    // SendTagAllCommand call, so the direction of the change is not passed on
                    // here.
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Same pattern for the path C air speed field, which is named WSC in the command.
        /// </summary>
        private void checkBoxTaggedAirSpeedPathC_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag WSC}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedAirSpeedPathC_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag WSC}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Same pattern for path D, whose field is named WSD.
        /// </summary>
        private void checkBoxTaggedAirSpeedPathD_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag WSD}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedAirSpeedPathD_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag WSD}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// The Counts0 to Counts7 handlers repeat this pattern for each path count field, and only
        /// the field name changes. For example, box 3 sends "{tag Counts3}" or "{untag Counts3}" on
        /// version 1.2 or later.
        /// </summary>
        private void checkBoxTaggedPathCounts0_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts0}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts0_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts0}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts1_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts1}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts1_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts1}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Counts2 field, same guard and version split.
        /// </summary>
        private void checkBoxTaggedPathCounts2_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts2}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts2_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts2}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts3_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts3}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts3_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts3}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Counts4 field, same guard and version split.
        /// </summary>
        private void checkBoxTaggedPathCounts4_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts4}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts4_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts4}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts5_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts5}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts5_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts5}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Counts6 field, same guard and version split.
        /// </summary>
        private void checkBoxTaggedPathCounts6_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts6}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts6_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts6}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts7_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Counts7}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathCounts7_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Counts7}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// The Move0 to Move7 handlers repeat the same pattern for the move fields. For example,
        /// checking Move0 on version 1.2 or later sends "{tag Move0}".
        /// </summary>
        private void checkBoxTaggedPathMove0_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move0}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove0_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move0}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Move1 field, same guard and version split.
        /// </summary>
        private void checkBoxTaggedPathMove1_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move1}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove1_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move1}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove2_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move2}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove2_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move2}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Move3 field, same guard and version split.
        /// </summary>
        private void checkBoxTaggedPathMove3_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move3}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove3_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move3}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove4_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move4}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove4_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move4}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Move5 field, same guard and version split.
        /// </summary>
        private void checkBoxTaggedPathMove5_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move5}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove5_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move5}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove6_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move6}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove6_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move6}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        private void checkBoxTaggedPathMove7_Checked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{tag Move7}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Last of the tag handlers. WriteSettingsToTriSonica sends the same field names in its tag
        /// section, so a field added here needs a matching entry there.
        /// </summary>
        private void checkBoxTaggedPathMove7_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // TriSonica 1.2
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand("{untag Move7}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Copies the settings-tab calibration temperature into textBoxCalTemp. The null check
        /// skips the copy when the other box does not exist yet, which can happen when TextChanged
        /// fires while the window's XAML is still loading.
        /// </summary>
        private void textBoxSettingsCalTemp_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBoxCalTemp != null) textBoxCalTemp.Text = textBoxSettingsCalTemp.Text;
        }

        /// <summary>
        /// Same mirroring for relative humidity, from the settings box to textBoxCalRH.
        /// </summary>
        private void textBoxSettingsCalRH_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBoxCalRH != null) textBoxCalRH.Text = textBoxSettingsCalRH.Text;
        }

        /// <summary>
        /// Reverse direction of the temperature mirror, so typing in either box updates the other.
        /// </summary>
        private void textBoxCalTemp_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBoxSettingsCalTemp != null) textBoxSettingsCalTemp.Text = textBoxCalTemp.Text;
        }

        /// <summary>
        /// Reverse direction of the relative humidity mirror.
        /// </summary>
        private void textBoxCalRH_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBoxSettingsCalRH != null) textBoxSettingsCalRH.Text = textBoxCalRH.Text;
        }

        /// <summary>
        /// Setting Handled to true drops the typed characters, so input is kept only when
        /// InvalidFloat returns false. e.Text holds just the newly typed characters, not the whole
        /// box content.
        /// </summary>
        private void textBoxCalTemp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = InvalidFloat(e.Text);
        }

        /// <summary>
        /// Same float input filter for the calibration RH box.
        /// </summary>
        private void textBoxCalRH_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = InvalidFloat(e.Text);
        }

        /// <summary>
        /// Same float input filter for the settings-tab temperature box.
        /// </summary>
        private void textBoxSettingsCalTemp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = InvalidFloat(e.Text);
        }

        /// <summary>
        /// Same float input filter for the settings-tab RH box.
        /// </summary>
        private void textBoxSettingsCalRH_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = InvalidFloat(e.Text);
        }

        /// <summary>
        /// Toggles data logging. Stopping closes the log and restores the button's saved brush;
        /// starting asks for a file, opens it and paints the button green.
        /// </summary>
        private void ButtonLogData_Click(object sender, RoutedEventArgs e)
        {
            if (LoggingActive)
            {
                // stop logging data
                LoggingActive = false;
                CloseLogFile();
                ButtonLogData.Content = "Start Logging Data";
                // Puts back the background that was captured when logging started.
                ButtonLogData.Background = LogButtonDefaultBrush;
            }
            else
            {
                // start logging data
                WinForms.SaveFileDialog saveFileDialog = new WinForms.SaveFileDialog();
                // Only .txt files are listed, and AddExtension appends .txt when the typed name
                // has no extension.
                saveFileDialog.Filter = "Text Files|*.txt";
                saveFileDialog.Title = "Data Log File";
                // OverwritePrompt asks before an existing file is replaced. The chosen name is
                // then handed to OpenLogFile.
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.AddExtension = true;
                WinForms.DialogResult result = saveFileDialog.ShowDialog();

                // Cancelling or closing the dialog leaves logging off and the button unchanged.
                if (result == WinForms.DialogResult.OK)
                {
                    OpenLogFile(saveFileDialog.FileName);
                    // If OpenLogFile did not leave a writable LogFileStream, the handler returns
                    // with LoggingActive still false and the button untouched.
                    if ((LogFileStream == null) || !LogFileStream.CanWrite)
                        return;
                    LoggingActive = true;
                    ButtonLogData.Content = "Stop Logging Data";
                    // The current background is saved before it turns green so that stopping can
                    // restore it. This assignment must stay ahead of the LawnGreen assignment.
                    LogButtonDefaultBrush = ButtonLogData.Background;
                    ButtonLogData.Background = Brushes.LawnGreen;
                }
            }
        }

        /// <summary>
        /// The text box content goes into the command without checking, so "10" becomes
        /// "{outputrate 10}". UpdateSettings is called only after the command has been sent.
        /// </summary>
        private void buttonSettingsOutputRate_Click(object sender, RoutedEventArgs e)
        {
            SendCommand("{outputrate " + textBoxSettingsOutputRate.Text + "}");
            UpdateSettings();
        }

        /// <summary>
        /// Sends "{tag all}" and then calls UpdateSettings, the same send-then-update order as the
        /// other buttons.
        /// </summary>
        private void buttonTagAll_Click(object sender, RoutedEventArgs e)
        {
            SendCommand("{tag all}");
            UpdateSettings();
        }

        private void buttonUntagAll_Click(object sender, RoutedEventArgs e)
        {
            SendCommand("{untag all}");
            UpdateSettings();
        }

        /// <summary>
        /// Show all, hide all and show default follow the same send-then-UpdateSettings order.
        /// </summary>
        private void buttonShowAll_Click(object sender, RoutedEventArgs e)
        {
            SendCommand("{show all}");
            UpdateSettings();
        }

        private void buttonHideAll_Click(object sender, RoutedEventArgs e)
        {
            SendCommand("{hide all}");
            UpdateSettings();
        }

        private void buttonShowDefault_Click(object sender, RoutedEventArgs e)
        {
            SendCommand("{show default}");
            UpdateSettings();
        }

        /// <summary>
        /// Maps a display check box to one show or hide command for field S. For example, a checked
        /// box with S = "T" sends "{show T}".
        /// </summary>
        void SendCheckBoxEnabledCommand(System.Windows.Controls.CheckBox Box, string S)
        {
            // IsChecked is bool?, so comparing it to true treats both false and null
            // (indeterminate) as unchecked and sends hide.
            if (Box.IsChecked == true)
                SendCommand("{show " + S + "}");
            else
                SendCommand("{hide " + S + "}");
        }
        /// <summary>
        /// Tag counterpart: a checked box sends "{tag S}", and an unchecked or indeterminate box
        /// sends "{untag S}". Unlike the tag box handlers, it ignores TriSonicaVersion and
        /// SettingCommandActive.
        /// </summary>
        void SendCheckBoxTaggedCommand(System.Windows.Controls.CheckBox Box, string S)
        {
            if (Box.IsChecked == true)
                SendCommand("{tag " + S + "}");
            else
                SendCommand("{untag " + S + "}");
        }

        /// <summary>
        /// Pushes every value on the settings form to the device in one fixed sequence. It saves
        /// the user mode and forces UserMode, then switches debug mode on. It then sends the serial
        /// number, show/hide flags, tag flags, sample rate, average size, sensor enables, receive
        /// gains, distances and offsets. Finally it switches debug mode off and restores the saved
        /// mode. Thread.Sleep blocks the calling thread for 250 ms at both ends.
        /// </summary>
        void WriteSettingsToTriSonica()
        {
            // always write settings in user mode
            TriSonicaUserModeEnum SavedUserMode = TriSonicaUserMode;
            // TriSonicaUserMode is set before SetDebugMode runs, so that call sees UserMode. The
            // saved value is put back only at the very end.
            TriSonicaUserMode = TriSonicaUserModeEnum.UserMode;

            SetDebugMode(true);

            // Waits 250 ms after entering debug mode before the first command goes out.
            Thread.Sleep(250);
            // The serial number text is sent exactly as typed.
            SendCommand("{serialnumber " + textBoxSerialNumber.Text + "}");

            // write the display settings
            SendCheckBoxEnabledCommand(checkBoxWindSpeed, "S");
            // The display section sends one show or hide per field, pairing a check box with the
            // field name used in the command. The tag section further down uses the same names in
            // the same order.
            SendCheckBoxEnabledCommand(checkBoxWindSpeed2D, "S2D");
            SendCheckBoxEnabledCommand(checkBoxWindDirectionTheta, "D");
            SendCheckBoxEnabledCommand(checkBoxWindDirectionPhi, "DV");

            SendCheckBoxEnabledCommand(checkBoxUAxis, "U");
            SendCheckBoxEnabledCommand(checkBoxVAxis, "V");
            SendCheckBoxEnabledCommand(checkBoxWAxis, "W");

            SendCheckBoxEnabledCommand(checkBoxSonicTemp, "T");
            SendCheckBoxEnabledCommand(checkBoxSpeedofSound, "Cs");

            SendCheckBoxEnabledCommand(checkBoxRHTempSensor, "RHTemp");
            SendCheckBoxEnabledCommand(checkBoxRHSensor, "RH");
            SendCheckBoxEnabledCommand(checkBoxHumidity, "H");
            SendCheckBoxEnabledCommand(checkBoxDewPoint, "DP");

            SendCheckBoxEnabledCommand(checkBoxPressureTemp, "PTemp");
            SendCheckBoxEnabledCommand(checkBoxPressureSensor, "P");

            SendCheckBoxEnabledCommand(checkBoxAirDensity, "Density");

            SendCheckBoxEnabledCommand(checkBoxLevelX, "LevelX");
            SendCheckBoxEnabledCommand(checkBoxLevelY, "LevelY");
            SendCheckBoxEnabledCommand(checkBoxLevelZ, "LevelZ");
            SendCheckBoxEnabledCommand(checkBoxPitch, "Pitch");
            SendCheckBoxEnabledCommand(checkBoxRoll, "Roll");

            SendCheckBoxEnabledCommand(checkBoxMagneticT, "CTemp");
            SendCheckBoxEnabledCommand(checkBoxMagneticX, "MagX");
            SendCheckBoxEnabledCommand(checkBoxMagneticY, "MagY");
            SendCheckBoxEnabledCommand(checkBoxMagneticZ, "MagZ");
            SendCheckBoxEnabledCommand(checkBoxHeading, "Heading");
            SendCheckBoxEnabledCommand(checkBoxTrueHeading, "TrueHead");

            // Per-path fields come next: CsA to CsD, WSA to WSD, Counts0 to Counts7 and Move0 to
            // Move7, 24 commands in all.
            SendCheckBoxEnabledCommand(checkBoxSpeedofSoundPathA, "CsA");
            SendCheckBoxEnabledCommand(checkBoxSpeedofSoundPathB, "CsB");
            SendCheckBoxEnabledCommand(checkBoxSpeedofSoundPathC, "CsC");
            SendCheckBoxEnabledCommand(checkBoxSpeedofSoundPathD, "CsD");
            SendCheckBoxEnabledCommand(checkBoxAirSpeedPathA, "WSA");
            SendCheckBoxEnabledCommand(checkBoxAirSpeedPathB, "WSB");
            SendCheckBoxEnabledCommand(checkBoxAirSpeedPathC, "WSC");
            SendCheckBoxEnabledCommand(checkBoxAirSpeedPathD, "WSD");
            SendCheckBoxEnabledCommand(checkBoxPath0Counts, "Counts0");
            SendCheckBoxEnabledCommand(checkBoxPath1Counts, "Counts1");
            SendCheckBoxEnabledCommand(checkBoxPath2Counts, "Counts2");
            SendCheckBoxEnabledCommand(checkBoxPath3Counts, "Counts3");
            SendCheckBoxEnabledCommand(checkBoxPath4Counts, "Counts4");
            SendCheckBoxEnabledCommand(checkBoxPath5Counts, "Counts5");
            SendCheckBoxEnabledCommand(checkBoxPath6Counts, "Counts6");
            SendCheckBoxEnabledCommand(checkBoxPath7Counts, "Counts7");
            SendCheckBoxEnabledCommand(checkBoxPath0Move, "Move0");
            SendCheckBoxEnabledCommand(checkBoxPath1Move, "Move1");
            SendCheckBoxEnabledCommand(checkBoxPath2Move, "Move2");
            SendCheckBoxEnabledCommand(checkBoxPath3Move, "Move3");
            SendCheckBoxEnabledCommand(checkBoxPath4Move, "Move4");
            SendCheckBoxEnabledCommand(checkBoxPath5Move, "Move5");
            SendCheckBoxEnabledCommand(checkBoxPath6Move, "Move6");
            SendCheckBoxEnabledCommand(checkBoxPath7Move, "Move7");

            // Status is the last display field. Tag commands start only after every show/hide
            // command has been sent.
            SendCheckBoxEnabledCommand(checkBoxStatus, "Status");

            // write the tag settings
            SendCheckBoxTaggedCommand(checkBoxTaggedWindSpeed, "S");
            // The tag section repeats the display field list with the checkBoxTagged boxes,
            // sending tag or untag for each.
            SendCheckBoxTaggedCommand(checkBoxTaggedWindSpeed2D, "S2D");
            SendCheckBoxTaggedCommand(checkBoxTaggedWindDirectionTheta, "D");
            SendCheckBoxTaggedCommand(checkBoxTaggedWindDirectionPhi, "DV");

            SendCheckBoxTaggedCommand(checkBoxTaggedUAxis, "U");
            SendCheckBoxTaggedCommand(checkBoxTaggedVAxis, "V");
            SendCheckBoxTaggedCommand(checkBoxTaggedWAxis, "W");

            SendCheckBoxTaggedCommand(checkBoxTaggedSonicTemp, "T");
            SendCheckBoxTaggedCommand(checkBoxTaggedSpeedofSound, "Cs");

            SendCheckBoxTaggedCommand(checkBoxTaggedRHTempSensor, "RHTemp");
            SendCheckBoxTaggedCommand(checkBoxTaggedRHSensor, "RH");
            SendCheckBoxTaggedCommand(checkBoxTaggedHumidity, "H");
            SendCheckBoxTaggedCommand(checkBoxTaggedDewPoint, "DP");

            SendCheckBoxTaggedCommand(checkBoxTaggedPressureTemp, "PTemp");
            SendCheckBoxTaggedCommand(checkBoxTaggedPressureSensor, "P");

            SendCheckBoxTaggedCommand(checkBoxTaggedAirDensity, "Density");

            SendCheckBoxTaggedCommand(checkBoxTaggedLevelX, "LevelX");
            SendCheckBoxTaggedCommand(checkBoxTaggedLevelY, "LevelY");
            SendCheckBoxTaggedCommand(checkBoxTaggedLevelZ, "LevelZ");
            SendCheckBoxTaggedCommand(checkBoxTaggedPitch, "Pitch");
            SendCheckBoxTaggedCommand(checkBoxTaggedRoll, "Roll");

            SendCheckBoxTaggedCommand(checkBoxTaggedMagneticT, "CTemp");
            SendCheckBoxTaggedCommand(checkBoxTaggedMagneticX, "MagX");
            SendCheckBoxTaggedCommand(checkBoxTaggedMagneticY, "MagY");
            SendCheckBoxTaggedCommand(checkBoxTaggedMagneticZ, "MagZ");
            SendCheckBoxTaggedCommand(checkBoxTaggedHeading, "Heading");
            SendCheckBoxTaggedCommand(checkBoxTaggedTrueHeading, "TrueHead");

            // The per-path tag commands are sent here on every version. The check box handlers, by
            // contrast, switch to SendTagAllCommand below version 1.2.
            SendCheckBoxTaggedCommand(checkBoxTaggedSpeedofSoundPathA, "CsA");
            SendCheckBoxTaggedCommand(checkBoxTaggedSpeedofSoundPathB, "CsB");
            SendCheckBoxTaggedCommand(checkBoxTaggedSpeedofSoundPathC, "CsC");
            SendCheckBoxTaggedCommand(checkBoxTaggedSpeedofSoundPathD, "CsD");
            SendCheckBoxTaggedCommand(checkBoxTaggedAirSpeedPathA, "WSA");
            SendCheckBoxTaggedCommand(checkBoxTaggedAirSpeedPathB, "WSB");
            SendCheckBoxTaggedCommand(checkBoxTaggedAirSpeedPathC, "WSC");
            SendCheckBoxTaggedCommand(checkBoxTaggedAirSpeedPathD, "WSD");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath0Counts, "Counts0");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath1Counts, "Counts1");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath2Counts, "Counts2");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath3Counts, "Counts3");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath4Counts, "Counts4");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath5Counts, "Counts5");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath6Counts, "Counts6");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath7Counts, "Counts7");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath0Move, "Move0");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath1Move, "Move1");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath2Move, "Move2");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath3Move, "Move3");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath4Move, "Move4");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath5Move, "Move5");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath6Move, "Move6");
            SendCheckBoxTaggedCommand(checkBoxTaggedPath7Move, "Move7");

            SendCheckBoxTaggedCommand(checkBoxTaggedStatus, "Status");

            // Sample rate and average size text go out verbatim, so a box holding 10 gives
            // "{samplerate 10}".
            SendCommand("{samplerate " + textBoxSampleRate.Text + "}");
            SendCommand("{averagesize " + textBoxAverageSize.Text + "}");

            // Re-enable Temp/RH sensor if present
            if (TempRHSensorPresent)
                SendCommand("{temprhenable}");

            // Re-enable Pressure Sensor if present
            if (PressureSensorPresent)
                SendCommand("{pressureenable}");

            // Re-enable Level Sensor if present
            if (LevelSensorPresent)
                SendCommand("{levelenable}");

            // Re-enable Compass if present
            if (CompassSensorPresent == true)
                SendCommand("{compassenable}");

            // Only write RX Gain is version less than 1.3
            if (TriSonicaVersion < 1.3)
            {
                // Receive gains for paths 0 to 7 are sent one command each, and only when
                // TriSonicaVersion is below 1.3. On 1.3 or later the gain boxes are not written at
                // all.
                SendCommand("{rxgain 0 " + textBoxGain0.Text + "}");
                SendCommand("{rxgain 1 " + textBoxGain1.Text + "}");
                SendCommand("{rxgain 2 " + textBoxGain2.Text + "}");
                SendCommand("{rxgain 3 " + textBoxGain3.Text + "}");
                SendCommand("{rxgain 4 " + textBoxGain4.Text + "}");
                SendCommand("{rxgain 5 " + textBoxGain5.Text + "}");
                SendCommand("{rxgain 6 " + textBoxGain6.Text + "}");
                SendCommand("{rxgain 7 " + textBoxGain7.Text + "}");
            }

            // Send the distances (path dimensions)
            SendCommand(  "{distance " 
                        + textBoxDistance0.Text
                        + " " + textBoxDistance1.Text
                        + " " + textBoxDistance2.Text
                        + " " + textBoxDistance3.Text
                        + "}"
                        );

            // Send the offsets
            SendCommand(  "{offset " 
                        + textBoxOffset0.Text
                        + " " + textBoxOffset1.Text
                        + " " + textBoxOffset2.Text
                        + " " + textBoxOffset3.Text
                        + "}"
                        );

            // The distance and offset commands each pack four boxes into one command; boxes
            // holding 1, 2, 3 and 4 give "{distance 1 2 3 4}". Debug mode is switched off before
            // the user mode is restored, the reverse of the entry order.
            SetDebugMode(false);
            TriSonicaUserMode = SavedUserMode;

            // A final 250 ms pause after leaving debug mode, before control returns to the caller.
            Thread.Sleep(250);
        }


        /// <summary>
        /// Sends the file at path to the device using YMODEM with 1024-byte blocks and CRC-16. It
        /// returns true after the closing block is acknowledged, and false as soon as an expected
        /// reply byte is wrong. A read that times out throws an Exception with the message
        /// "TriSonica is not answering". It runs synchronously, so each ReadByte blocks the caller
        /// until a byte arrives or the port's ReadTimeout elapses.
        /// </summary>
        public bool YModemUploadFile(SerialPort comport, String path)
       {

            // count numbers the packets sent and drives the progress bar: 1 for the header block,
            // then one more for each data block.
            int count = 1;
            // The port is stored in the serialPort field because sendYmodemPacket writes through
            // that field rather than a parameter.
            this.serialPort = comport;

            // Show Progress Bar
            progressBarProgramUpdate.Visibility = System.Windows.Visibility.Visible;
            progressBarProgramUpdate.IsEnabled = true;

            // blocknumber and notblocknumber always satisfy notblocknumber = 255 - blocknumber.
            // The header block uses 0 and 255.
            int blocknumber = 0;
            int notblocknumber = 0xff;
            // One 1024-byte buffer is reused: the header packet writes the file name and size into
            // it, then each data block overwrites it.
            byte[] data = new byte[1024];
            byte[] checksum = new byte[2];
            // The file is opened before the try, so the finally below closes it on every exit
            // after this point, including the early false returns.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            try
            {
                try
                {
                    // The receiver begins by sending 'C', its request for a CRC-mode transfer. Any
                    // other first byte ends the upload with false.
                    if (serialPort.ReadByte() != 'C')
                    {
                        Console.WriteLine("Can't begin the transfer.");
                        return false;
                    }
                    // Block 0 carries the file name and size. 0x02 is STX, the header for a
                    // 1024-byte block.
                    sendYmodemInitialPacket(0x02, blocknumber, notblocknumber, data, 1024, path, fileStream, checksum, 2);
                    progressBarProgramUpdate.Value = count++;

                    // 0x06 is ACK. The header block must be acknowledged before any data is sent.
                    if (serialPort.ReadByte() != 0x06)
                    {
                        Console.WriteLine("Can't send the initial packet.");
                        return false;
                    }

                    // After acknowledging block 0, the receiver must send another 'C' to ask for
                    // the first data block.
                    if (serialPort.ReadByte() != 'C')
                        return false;

                    int bytesRead;
                    do
                    {
                        // Reads up to 1024 bytes; the last chunk of a file is usually shorter.
                        bytesRead = fileStream.Read(data, 0, 1024);

                        // A read of 0 bytes happens when the file is empty or its length is an
                        // exact multiple of 1024. In those cases the previous read was full, so
                        // the loop condition did not stop it.
                        if (bytesRead == 0)
                        {
                            // end of read 
                            break;
                        }

                        // A short final chunk is padded with zeros to a full block. For example,
                        // reading 952 bytes leaves indices 952 to 1023 set to 0; without this,
                        // bytes from the previous block would be sent again.
                        if (bytesRead != 1024)
                        {
                            for (int i = bytesRead; i < 1024; i++)
                                data[i] = 0;
                        }

                        // Data blocks are numbered from 1 and wrap modulo 256, so the block after
                        // 255 is numbered 0, with complement 255.
                        blocknumber++;
                        if (blocknumber > 255) blocknumber -= 256;
                        Console.WriteLine(blocknumber);
                        notblocknumber = 255 - blocknumber;
                        // The CRC is computed fresh for each block and covers all 1024 data bytes,
                        // padding included.
                        Crc16Ccitt crc = new Crc16Ccitt(InitialCrcValue.Zeros);
                        checksum = crc.ComputeChecksumBytes(data);
                        sendYmodemPacket(0x02, blocknumber, notblocknumber, data, 1024, checksum, 2);
                        progressBarProgramUpdate.Value = count++;

                        // Every data block must be answered with ACK. Any other reply byte ends
                        // the upload with false, and no block is resent.
                        if (serialPort.ReadByte() != 0x06)
                            {
                                Console.WriteLine("Couldn't send a packet.");
                                return false;
                            }

                    } while (1024 == bytesRead); // while not end of file 

                    // 0x04 is EOT. The closing block follows immediately, without reading a reply
                    // to this byte.
                    serialPort.Write(new byte[] { 0x04 }, 0, 1); // END OF TRANSMISSION
                           
                    // The closing block reuses number 0 with complement 0xff and a fresh all-zero
                    // buffer, the YMODEM null header that marks the end of the batch.
                    blocknumber = 0;
                    notblocknumber = 0xff;
                    data = new byte[1024];
                    checksum = new byte[2];
                    sendYmodemClosingPacket(0x02, blocknumber, notblocknumber, data, 1024 , checksum , 2);

                    // Only one reply byte is read after EOT and the closing block, and it must be
                    // ACK for the method to reach its true return.
                    if (serialPort.ReadByte() != 0x06)
                    {
                        Console.WriteLine("Can't complete the transfer.");
                        return false;
                    }
                }

                catch (TimeoutException)
                {
                    // A timed-out read is rethrown as a plain Exception, so callers see this
                    // message instead of TimeoutException. Other exceptions pass through unchanged
                    // after the finally runs.
                    throw new Exception("TriSonica is not answering");
                }
            }
            finally
            {
                // Runs on success, on the early false returns and on exceptions, so the progress
                // bar is hidden and disabled in every case.
                fileStream.Close();

                // Hide Progress Bar
                progressBarProgramUpdate.Visibility = System.Windows.Visibility.Hidden;
                progressBarProgramUpdate.IsEnabled = false;
            }

            // Reached only when nothing inside the try returned or threw.
            Console.WriteLine("File transfer is succesful");

            return true;

        }


        /// <summary>
        /// sendYmodemInitialPacket() method sends the initial packet to the terminal that is in YModem only once when starting the file transfe
        /// </summary>
        /// <param name="STX">Start of heading in ASCII, Useful to use 0x02 for 1024 bytes</param>
        /// <param name="packetNumber">Packet number that is incremented each time we send the packet. It starts at first with 0x00</param>
        /// <param name="invertedPacketNumber">0xff minus packetNumber to check the validity of the packet number.</param>
        /// <param name="data">Data that contains the file name, the file size followed by padding bytes in order to complete 1024 bytes</param>
        /// <param name="dataSize">The integer that contains the size of the data is always 1024</param>
        /// <param name="path">The path of the file that is going to send must be specified to extract the file name and file size</param>
        /// <param name="fileStream">InputStream that contains the file. The input stream is in use in order to extract the file size</param>
        /// <param name="CRC">CRC bytes that is computed using CRC 16 polynomial</param>
        /// <param name="crcSize">The CRC size that always set to 2 bytes</param>
        private void sendYmodemInitialPacket(byte STX, int packetNumber, int invertedPacketNumber, byte[] data, int dataSize, string path, FileStream fileStream, byte[] CRC, int crcSize)
        {
            // Path.GetFileName strips the directory, so only the bare name, such as "fw.bin", goes
            // into the block.
            string FileName = System.IO.Path.GetFileName(path);
            string FileSize = fileStream.Length.ToString();

            // The progress maximum is the number of whole 1024-byte blocks plus 2. A 3000-byte
            // file gives 3000 / 1024 = 2, so Maximum is 4: the value is 1 after block 0, then 2, 3
            // and 4 after the three data blocks of 1024, 1024 and 952 bytes. Convert.ToInt32
            // throws OverflowException for a length above int.MaxValue.
            progressBarProgramUpdate.Maximum = (Convert.ToInt32(FileSize) / 1024) + 2;

            /*Send the file name*/
            int i;
            // Each char is cast to byte, which keeps only its low 8 bits. Copying also stops at an
            // embedded '\0'.
            for (i = 0; i < FileName.Length && FileName.ToCharArray()[i] != '\0'; i++)
            {
                data[i] = (byte)FileName.ToCharArray()[i];
            }
            // Layout example for name "fw.bin" and size 3000: the name fills indices 0 to 5, index
            // 6 holds 0, "3000" fills 7 to 10, index 11 holds 0, and zeros run from 12 on. The
            // name, the size and both terminators must fit in the 1024-byte array, or these writes
            // throw IndexOutOfRangeException.
            data[i] = 0;
            /*Send the file size*/
            int j;
            // The size is written as the decimal ASCII digits produced by long.ToString.
            for (j = 0; j < FileSize.Length && FileSize.ToCharArray()[j] != '\0'; j++)
            {
                data[i + 1 + j] = (byte)FileSize.ToCharArray()[j];
            }
            data[i + 1 + j] = 0;
            /*Pad with zeros*/
            for (int k = i + 1 + j + 1; k < dataSize; k++)
            {
                // Padding clears whatever the buffer held before, so every byte of block 0 is
                // defined.
                data[k] = 0;
            }
            Crc16Ccitt crc = new Crc16Ccitt(InitialCrcValue.Zeros);
            // The CRC is computed over the whole buffer after padding. Assigning to CRC only
            // changes this method's parameter, so the caller's checksum array is not updated.
            CRC = crc.ComputeChecksumBytes(data);
            // Block 0 goes out through the same framing as the data blocks.
            sendYmodemPacket(STX, packetNumber, invertedPacketNumber, data, dataSize, CRC, crcSize);
        }

        /// <summary>
        /// sendYmodemClosingPacket() method sends the closing packet to the terminal that is in YModem only once when closing the transfer
        /// </summary>
        /// <param name="STX">Start of heading in ASCII, Useful to use 0x02 for 1024 bytes</param>
        /// <param name="packetNumber">Packet number that is incremented each time we send the packet. It starts at first with 0x00</param>
        /// <param name="invertedPacketNumber">0xff minus packetNumber to check the validity of the packet number.</param>
        /// <param name="data">All bytes are zeros to indicate the ending of transfer</param>
        /// <param name="dataSize">The integer that contains the size of the data is always 1024</param>
        /// <param name="CRC">CRC bytes that is computed using CRC 16 polynomial</param>
        /// <param name="crcSize">The CRC size that always set to 2 bytes</param>
        private void sendYmodemClosingPacket(byte STX, int packetNumber, int invertedPacketNumber, byte[] data, int dataSize, byte[] CRC, int crcSize)
        {
            // The data passed in here is all zeros, so this is the CRC of 1024 zero bytes. As in
            // the header packet, the new array is not handed back to the caller.
            Crc16Ccitt crc = new Crc16Ccitt(InitialCrcValue.Zeros);
            CRC = crc.ComputeChecksumBytes(data);
            sendYmodemPacket(STX, packetNumber, invertedPacketNumber, data, dataSize, CRC, crcSize);
        }

        /// <summary>
        /// sendYmodemPacket() method sends the a packet (SOH or STX)
        /// </summary>
        /// <param name="STX">Start of heading in ASCII, Useful to use 0x02 for 1024 bytes</param>
        /// <param name="packetNumber">Packet number that is incremented each time we send the packet. It starts at first with 0x00</param>
        /// <param name="invertedPacketNumber">0xff minus packetNumber to check the validity of the packet number.</param>
        /// <param name="data">The data that contains the file</param>
        /// <param name="dataSize">The integer that contains the size of the data (1024 for STX, 128 for SOH)</param>
        /// <param name="CRC">CRC bytes that is computed using CRC 16 polynomial</param>
        /// <param name="crcSize">The CRC size that always set to 2 bytes</param>
        private void sendYmodemPacket(byte STX, int packetNumber, int invertedPacketNumber, byte[] data, int dataSize, byte[] CRC, int crcSize)
        {
            // Frame layout in write order: header byte, block number, its complement, dataSize
            // data bytes, then crcSize CRC bytes. With 1024 data bytes and 2 CRC bytes, 1029 bytes
            // go onto the wire.
            serialPort.Write(new byte[] { STX }, 0, 1);
            // The int block number is cast to byte, so only its low 8 bits are sent. The callers
            // keep it within 0 to 255.
            serialPort.Write(new byte[] { (byte)packetNumber }, 0, 1);
            serialPort.Write(new byte[] { (byte)invertedPacketNumber }, 0, 1);
            // dataSize must not exceed data.Length, and crcSize must not exceed CRC.Length, or
            // SerialPort.Write throws.
            serialPort.Write(data, 0, dataSize);
            serialPort.Write(CRC, 0, crcSize);
        }

    }
}
