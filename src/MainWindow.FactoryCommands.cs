/*
 * Configures an anemometer over its command link and runs the factory, raw-signal and live-data
 * parts of the main window. The three configure buttons go through StartConfiguration. It checks
 * the calibration text, records the protocol lock and starts a BackgroundWorker. That worker runs
 * MiniSetup (skipped on the TriSonica path), FactoryCalibrateSonic and one of two finish routines,
 * in that order, and the UI thread shows its progress. Raw signals are fetched with an escalated
 * rxdata command, stored in SonicRawData by sample number, plotted, and can be copied or saved as
 * tab-separated text. Incoming lines pass through ProcessLineData, which tracks whether a command
 * reply is in progress and hands plain data lines to ParseSonicDataLine, whose token order depends
 * on the Present and Tagged flags in SonicData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Ports;
using System.Runtime.Remoting.Contexts;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Trisonica
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Brings the unit to a fixed base setup on the worker thread. It sends an exit, enters
        /// elevated mode, then sends 24 setting commands: distance, offset, filter, rate,
        /// averaging, four sensor enables, eleven show commands and four decimals commands. It then
        /// saves, resets the unit and enters elevated mode again. Progress runs from 2 to 48,
        /// leaving 50 and above to the calibration and finish steps.
        /// </summary>
        private void MiniSetup(BackgroundWorker worker, int Delay)
        {

            Debug.WriteLine("Config Mini Setup Click");
            SendExitBare();

            worker.ReportProgress(2, "Setting Elevated Mode");
            // The setting commands below are sent plain through SendCommand, so they depend on the
            // elevated mode entered here; the same call is repeated after the reset at the end.
            SetDebugMode(true);

            worker.ReportProgress(4, "Setting Distance");
            SendCommand("{distance 0.03486}", Delay);
            Debug.WriteLine("distance 0.03486");

            worker.ReportProgress(6, "Setting OFfset");
            SendCommand("{offset 0}", Delay);
            Debug.WriteLine("offset 0");

            worker.ReportProgress(8, "Filter Off");
            // The filter is off for the remaining steps here and for calibration; both finish
            // routines turn it back on with kalmanfilter 1.
            SendCommand("{kalmanfilter 0}", Delay);
            Debug.WriteLine("kalmanfilter 0");

            worker.ReportProgress(30, "Setting Sampling Rate");
            SendCommand("{samplerate 40}", Delay);
            Debug.WriteLine("samplerate 40");

            worker.ReportProgress(31, "Setting Averaging Size");
            SendCommand("{averagesize 8}", Delay);
            Debug.WriteLine("averagesize 8");

            // These four sensor enables are undone by MiniSetupStandardFinish but left in place by
            // MiniSetupWeatherStationFinish.
            worker.ReportProgress(33, "Enabling TempRH Sensor");
            SendCommand("{temprhenable}", Delay);
            Debug.WriteLine("temprhenable");

            worker.ReportProgress(34, "Enabling Pressure Sensor");
            SendCommand("{pressureenable}", Delay);
            Debug.WriteLine("pressureenable");

            worker.ReportProgress(35, "Enabling Level Sensor");
            SendCommand("{levelenable}", Delay);
            Debug.WriteLine("levelenable");
          
            worker.ReportProgress(36, "Enabling Compass");
            SendCommand("{compassenable}", Delay);
            Debug.WriteLine("compassenable");

            // Only the first show command reports progress; the remaining show and decimals
            // commands run under this message until the 47 report before the save.
            worker.ReportProgress(37, "Setting Display");
            SendCommand("{show wswd}", Delay);
            Debug.WriteLine("show wswd");

            SendCommand("{show vectors}", Delay);
            Debug.WriteLine("show vectors");

            SendCommand("{show H}", Delay);
            Debug.WriteLine("show H");

            SendCommand("{show DP}", Delay);
            Debug.WriteLine("show DP");

            SendCommand("{show P}", Delay);
            Debug.WriteLine("show P");

            SendCommand("{show Pitch}", Delay);
            Debug.WriteLine("show Pitch");

            SendCommand("{show Roll}", Delay);
            Debug.WriteLine("show Roll");

            SendCommand("{show Heading}", Delay);
            Debug.WriteLine("show Heading");

            SendCommand("{show pathcs}", Delay);
            Debug.WriteLine("show pathcs");

            SendCommand("{show pathws}", Delay);
            Debug.WriteLine("show pathws");

            SendCommand("{show counts}", Delay);
            Debug.WriteLine("show counts");

            SendCommand("{decimals S 2}", Delay);
            Debug.WriteLine("decimals S 2");

            SendCommand("{decimals U 2}", Delay);
            Debug.WriteLine("decimals U 2");

            SendCommand("{decimals V 2}", Delay);
            Debug.WriteLine("decimals V 2");

            SendCommand("{decimals W 2}", Delay);
            Debug.WriteLine("decimals W 2");

            worker.ReportProgress(47, "Writing Parameters Before Reset");
            // The save gets larger values than the other sends: 5000 and Delay * 4, which is 4000
            // when Delay is ConfigCommandDelay (1000).
            SendCommand("{nvwrite}", 5000, Delay * 4);
            Debug.WriteLine("nvwrite");

            // A fixed two-second pause separates the save from the reset, and another follows the
            // reset before elevation is requested again.
            Thread.Sleep(2000);

            worker.ReportProgress(48, "Resetting Anemomenter");
            SendResetCommand();
            Debug.WriteLine("systemreset");

            Thread.Sleep(2000);

            Debug.WriteLine("Setting debug mode");
            // The local mode is set to user mode before SetDebugMode is called, so that call
            // starts from user mode after the reset rather than from the mode recorded before it.
            TriSonicaUserMode = TriSonicaUserModeEnum.UserMode;
            SetDebugMode(true);
            Debug.WriteLine("Return to debug mode");
        }

        /// <summary>
        /// Finishes a standard unit after calibration. It re-enables the filter, locks flash and
        /// turns off the four sensors that MiniSetup enabled. It then cuts the output to wind
        /// speed/direction and vectors with tags, applies the protocol lock on newer firmware,
        /// disables factory mode and saves. Progress runs from 75 to 100. Both the Mini and
        /// TriSonica paths use it.
        /// </summary>
        private void MiniSetupStandardFinish(BackgroundWorker worker, int Delay)
        {
            Debug.WriteLine("Entering Mini Setup Standard Finish Routing");

            worker.ReportProgress(75, "Enabling Filter");
            SendCommand("{kalmanfilter 1}", Delay);
            Debug.WriteLine("kalmanfilter 1");

            worker.ReportProgress(75, "Locking Flash");
            SendCommand("{flashlock YES}", Delay);
            Debug.WriteLine("flashlock YES");

            // Half-second pause between the flash lock and the sensor commands.
            Thread.Sleep(500);

            worker.ReportProgress(78, "Turing Off Sensor Package");
            SendCommand("{temprhdisable}", Delay);
            Debug.WriteLine("temprhdisable");

            SendCommand("{pressuredisable}", Delay);
            Debug.WriteLine("pressuredisable");

            SendCommand("{leveldisable}", Delay);
            Debug.WriteLine("leveldisable");

            SendCommand("{compassdisable}", Delay);
            Debug.WriteLine("compassdisable");

            worker.ReportProgress(80, "Updating Display Parameters");
            // hide all drops the display set chosen in MiniSetup, so only the two show commands
            // that follow remain in the output.
            SendCommand("{hide all}", Delay);
            Debug.WriteLine("hide all");

            SendCommand("{show wswd}", Delay);
            Debug.WriteLine("show wswd");

            SendCommand("{show vectors}", Delay);
            Debug.WriteLine("show vectors");

            SendCommand("{tag all}", Delay);
            Debug.WriteLine("tag all");

            // The protocol lock is sent only when TriSonicaVersion is above 1.5.
            // ClearSonicDataStruct sets that field to 0, so after a clear the lock is skipped
            // until the version is set again. CalibrationProtocolLock was captured on the UI
            // thread by StartConfiguration. These sends use the SendCommand overload without a
            // delay argument.
            if (TriSonicaVersion > 1.5)
            {
                switch (CalibrationProtocolLock)
                {
                    case CalibrationProtocolLock_Enum.EIA_232:
                        SendCommand("{protocollock 232}");
                        Debug.WriteLine("protocollock 232");
                        break;

                    case CalibrationProtocolLock_Enum.EIA_422:
                        SendCommand("{protocollock 422}");
                        Debug.WriteLine("protocollock 422");
                        break;

                    case CalibrationProtocolLock_Enum.EIA_485:
                        SendCommand("{protocollock 485}");
                        Debug.WriteLine("protocollock 485");
                        break;

                    // Unlocked, or any other value, sends protocollock unlock.
                    default:
                        SendCommand("{protocollock unlock}");
                        Debug.WriteLine("protocollock unlock");
                        break;
                }
            }

            // Factory mode is disabled after every other setting and before the final save, so the
            // save includes it.
            SendCommand("{factory disable}", Delay);
            Debug.WriteLine("factory disable");

            worker.ReportProgress(90, "Writing Parameters");
            // This final save uses 5000 for both values, regardless of Delay.
            SendCommand("{nvwrite}", 5000, 5000);
            Debug.WriteLine("nvwrite");

            worker.ReportProgress(100, "Finished");
        }

        /// <summary>
        /// Follows the same sequence as MiniSetupStandardFinish, with three differences. The
        /// sensors enabled in MiniSetup stay on, the output keeps H, P, Pitch, Roll and Heading
        /// besides wind, and the final save uses Delay as its second value. Only the Mini Weather
        /// Station path uses it.
        /// </summary>
        private void MiniSetupWeatherStationFinish(BackgroundWorker worker, int Delay)
        {
            Debug.WriteLine("Entering Mini Setup Weather Station Finish Routing");

            worker.ReportProgress(75, "Enabling Filter");
            SendCommand("{kalmanfilter 1}", Delay);
            Debug.WriteLine("kalmanfilter 1");

            worker.ReportProgress(75, "Locking Flash");
            SendCommand("{flashlock YES}", Delay);
            Debug.WriteLine("flashlock YES");

            Thread.Sleep(500);

            worker.ReportProgress(80, "Updating Display Parameters");
            // After hide all, seven fields are shown again; DP and the path and count fields from
            // MiniSetup are not.
            SendCommand("{hide all}", Delay);
            Debug.WriteLine("hide all");

            SendCommand("{show wswd}", Delay);
            Debug.WriteLine("show wswd");

            SendCommand("{show vectors}", Delay);
            Debug.WriteLine("show vectors");

            SendCommand("{show H}", Delay);
            Debug.WriteLine("show H");

            SendCommand("{show P}", Delay);
            Debug.WriteLine("show P");

            SendCommand("{show Pitch}", Delay);
            Debug.WriteLine("show Pitch");

            SendCommand("{show Roll}", Delay);
            Debug.WriteLine("show Roll");

            SendCommand("{show Heading}", Delay);
            Debug.WriteLine("show Heading");

            SendCommand("{tag all}", Delay);
            Debug.WriteLine("tag all");

            // Same version gate and lock mapping as in MiniSetupStandardFinish.
            if (TriSonicaVersion > 1.5)
            {
                switch (CalibrationProtocolLock)
                {
                    case CalibrationProtocolLock_Enum.EIA_232:
                        SendCommand("{protocollock 232}");
                        Debug.WriteLine("protocollock 232");
                        break;

                    case CalibrationProtocolLock_Enum.EIA_422:
                        SendCommand("{protocollock 422}");
                        Debug.WriteLine("protocollock 422");
                        break;

                    case CalibrationProtocolLock_Enum.EIA_485:
                        SendCommand("{protocollock 485}");
                        Debug.WriteLine("protocollock 485");
                        break;

                    default:
                        SendCommand("{protocollock unlock}");
                        Debug.WriteLine("protocollock unlock");
                        break;
                }
            }

            SendCommand("{factory disable}", Delay);
            Debug.WriteLine("factory disable");

            worker.ReportProgress(90, "Writing Parameters");
            SendCommand("{nvwrite}", 5000, Delay);
            Debug.WriteLine("nvwrite");

            worker.ReportProgress(100, "Finished");
        }

        /// <summary>
        /// Runs calibration on the worker thread. It sends rxgain, converts the two texts with the
        /// invariant culture, starts calibration through SendCalibrateCommand, then blocks until
        /// CalibrationInProgress is false. A text that does not parse would leave its value at 0,
        /// but StartConfiguration checks both texts with the same parse before any worker starts.
        /// Example: "21.5" and "40" give 21.5 and 40.0 whatever the PC's decimal separator is.
        /// </summary>
        private void FactoryCalibrateSonic(string CalTemp, string CalRH, int Delay)
        {
            SendCommand("{rxgain}", Delay);
            Debug.WriteLine("rxgain");

            double tempValue;
            double.TryParse(CalTemp, NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue);

            double humidityValue;
            double.TryParse(CalRH, NumberStyles.Float, CultureInfo.InvariantCulture, out humidityValue);

            SendCalibrateCommand(tempValue, humidityValue);

            // Spins without sleeping; the loop never changes the flag, so the method returns only
            // once CalibrationInProgress reads false.
            while (CalibrationInProgress)
            {
                //Do Nothing
            }
            Debug.WriteLine("calibrate complete");
        }

        #region Factory Commands Tab

        // Command delay for the configure routines
        private const int ConfigCommandDelay = 1000;

        /// <summary>
        /// UnlockRB starts checked; StartConfiguration maps any state where none of the three EIA
        /// buttons is checked to Unlocked.
        /// </summary>
        private void InitializeFactoryTab()
        {
            UnlockRB.IsChecked = true;
        }

        private void buttonUserMode_Click(object sender, RoutedEventArgs e)
        {
            SetFactoryMode(false);
        }

        /// <summary>
        /// When the local state says DebugMode, that mode is turned off first, so factory mode is
        /// not requested on top of it.
        /// </summary>
        private void buttonFactoryMode_Click(object sender, RoutedEventArgs e)
        {
            if (TriSonicaUserMode == TriSonicaUserModeEnum.DebugMode)
                SetDebugMode(false);
            SetFactoryMode(true);
        }

        private void buttonEngMode_Click(object sender, RoutedEventArgs e)
        {
            SetDebugMode(true);
        }

        /// <summary>
        /// nvclear and edgecal go through SendEscalatedCommand, unlike the configure routines,
        /// which send plain commands after SetDebugMode has elevated the session.
        /// </summary>
        private void buttonNVClear_Click(object sender, RoutedEventArgs e)
        {
            SendEscalatedCommand("{nvclear}");
        }

        private void buttonExit_Click(object sender, RoutedEventArgs e)
        {
            SendExit();
        }

        private void buttonEdgeCal_Click(object sender, RoutedEventArgs e)
        {
            SendEscalatedCommand("{edgecal}");
        }

        /// <summary>
        /// The three configure buttons share StartConfiguration and differ only in the progress
        /// title and the DoWork handler.
        /// </summary>
        private void buttonConfigMini_Click(object sender, RoutedEventArgs e)
        {
            StartConfiguration("Configuring Mini", ConfigMini_DoWork);
        }

        private void buttonConfigMiniWS_Click(object sender, RoutedEventArgs e)
        {
            StartConfiguration("Configuring Mini Weather Station", ConfigMiniWS_DoWork);
        }

        private void buttonConfigTriSonica_Click(object sender, RoutedEventArgs e)
        {
            StartConfiguration("Configuring TriSonica", ConfigTriSonica_DoWork);
        }

        /// <summary>
        /// Runs on the worker thread. e.Argument is the two-element array built by
        /// StartConfiguration, with temperature first and humidity second. The steps run in order:
        /// MiniSetup (2 to 48), 50 for calibration, then the standard finish (75 to 100).
        /// </summary>
        private void ConfigMini_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            string[] Calibration = e.Argument as string[];

            MiniSetup(worker, ConfigCommandDelay);
            worker.ReportProgress(50, "Calibrating");
            FactoryCalibrateSonic(Calibration[0], Calibration[1], ConfigCommandDelay);
            MiniSetupStandardFinish(worker, ConfigCommandDelay);
        }

        /// <summary>
        /// Same as ConfigMini_DoWork except that it ends with the weather-station finish.
        /// </summary>
        private void ConfigMiniWS_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            string[] Calibration = e.Argument as string[];

            MiniSetup(worker, ConfigCommandDelay);
            worker.ReportProgress(50, "Calibrating");
            FactoryCalibrateSonic(Calibration[0], Calibration[1], ConfigCommandDelay);
            MiniSetupWeatherStationFinish(worker, ConfigCommandDelay);
        }

        /// <summary>
        /// Skips MiniSetup and only elevates before calibrating, so the base settings, save and
        /// reset are not applied on this path; the standard finish still disables the four sensors.
        /// </summary>
        private void ConfigTriSonica_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            string[] Calibration = e.Argument as string[];

            worker.ReportProgress(2, "Setting Elevated Mode");
            SetDebugMode(true);
            worker.ReportProgress(50, "Calibrating");
            FactoryCalibrateSonic(Calibration[0], Calibration[1], ConfigCommandDelay);
            MiniSetupStandardFinish(worker, ConfigCommandDelay);
        }

        // The protocol lock and the calibration values are read here, on the UI thread, for the worker
        private void StartConfiguration(string Title, DoWorkEventHandler DoWork)
        {
            // Both texts must parse as invariant-culture numbers, or the method returns without
            // starting a worker or changing the UI; Value only receives the parse result and is
            // discarded. Example: "23,5" fails because NumberStyles.Float does not allow ',' and
            // the invariant decimal point is '.'.
            double Value;
            if (!double.TryParse(textBoxCalTemp.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out Value)
                || !double.TryParse(textBoxCalRH.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out Value))
                return;

            // The buttons are checked in the order 232, 422, 485; any other state, including
            // UnlockRB, maps to Unlocked.
            if (EIA_232RB.IsChecked == true) CalibrationProtocolLock = CalibrationProtocolLock_Enum.EIA_232;
            else if (EIA_422RB.IsChecked == true) CalibrationProtocolLock = CalibrationProtocolLock_Enum.EIA_422;
            else if (EIA_485RB.IsChecked == true) CalibrationProtocolLock = CalibrationProtocolLock_Enum.EIA_485;
            else CalibrationProtocolLock = CalibrationProtocolLock_Enum.Unlocked;

            // The progress controls are reset and shown before the worker starts;
            // Config_RunWorkerCompleted hides them again.
            labelProgressTitle.Content = Title;
            labelProgressState.Content = "";
            progressBarConfig.Value = 0;
            labelProgressTitle.Visibility = Visibility.Visible;
            labelProgressState.Visibility = Visibility.Visible;
            progressBarConfig.Visibility = Visibility.Visible;

            // A new worker is created for each run, with progress reporting switched on;
            // BackgroundWorker throws from ReportProgress when WorkerReportsProgress is false.
            BackgroundWorker ConfigWorker = new BackgroundWorker();
            ConfigWorker.WorkerReportsProgress = true;
            ConfigWorker.DoWork += DoWork;
            ConfigWorker.ProgressChanged += Config_ProgressChanged;
            ConfigWorker.RunWorkerCompleted += Config_RunWorkerCompleted;
            // The texts are captured at this point, so edits made to the boxes during a run do not
            // reach the worker.
            ConfigWorker.RunWorkerAsync(new string[] { textBoxCalTemp.Text, textBoxCalRH.Text });
        }

        /// <summary>
        /// BackgroundWorker raises ProgressChanged on the thread that started it, here the UI
        /// thread, so the controls can be set directly; every ReportProgress call in this file
        /// passes a message string as UserState.
        /// </summary>
        private void Config_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBarConfig.Value = e.ProgressPercentage;
            labelProgressState.Content = e.UserState.ToString();
        }

        /// <summary>
        /// BackgroundWorker raises this on the UI thread once DoWork ends, including when DoWork
        /// threw. It hides the progress controls and calls UpdateSettings.
        /// </summary>
        private void Config_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            labelProgressTitle.Visibility = Visibility.Hidden;
            labelProgressState.Visibility = Visibility.Hidden;
            progressBarConfig.Visibility = Visibility.Hidden;

            UpdateSettings();
        }

        /// <summary>
        /// Both rate boxes recompute the output rate on every text change, including partial input.
        /// </summary>
        private void textBoxSampleRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDataOutputRate();
        }

        private void textBoxAverageSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDataOutputRate();
        }

        // Output rate = sample rate / average size; left as it is while either box is empty or zero
        private void UpdateDataOutputRate()
        {
            // Both texts are parsed with the current culture, unlike the invariant parsing used
            // for the calibration values.
            double SampleRate, AverageSize;
            if (double.TryParse(textBoxSampleRate.Text, out SampleRate) && double.TryParse(textBoxAverageSize.Text, out AverageSize)
                && (SampleRate > 0) && (AverageSize > 0))
            {
                // Example: 40 and 8 give "5"; 40 and 3 give a long repeating decimal such as
                // 13.33…, because no format is applied.
                textBoxDataOutputRate.Text = (SampleRate / AverageSize).ToString();
            }
        }

        /// <summary>
        /// Setting Handled to true drops the typed text, so only input that InvalidUInteger accepts
        /// reaches the box.
        /// </summary>
        private void textBoxSampleRate_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = InvalidUInteger(e.Text);
        }

        private void textBoxAverageSize_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = InvalidUInteger(e.Text);
        }

        /// <summary>
        /// Both values are sent exactly as typed, each as an escalated command, and UpdateSettings
        /// runs after both.
        /// </summary>
        private void buttonUpdateSampleRateAverageSize_Click(object sender, RoutedEventArgs e)
        {
            SendEscalatedCommand("{samplerate " + textBoxSampleRate.Text + "}");
            SendEscalatedCommand("{averagesize " + textBoxAverageSize.Text + "}");
            UpdateSettings();
        }

        private void buttonFWSNLoad_Click(object sender, RoutedEventArgs e)
        {
            sendVersionCommand();
        }

        private void buttonWriteSN_Click(object sender, RoutedEventArgs e)
        {
            // The serial number is sent as typed, wrapped in the serialnumber command.
            SendEscalatedCommand("{serialnumber " + textBoxSerialNumber.Text + "}");
        }

        #endregion

        /// <summary>
        /// Sends only while SettingCommandActive is false, so text changes made while that flag is
        /// set send nothing. Every keystroke sends the current text. Example: typing "12" into this
        /// box sends "{rxgain 0 1}" and then "{rxgain 0 12}".
        /// </summary>
        private void textBoxGain0_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 0 " + textBoxGain0.Text + "}", 10);
        }

        private void textBoxGain1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 1 " + textBoxGain1.Text + "}", 10);
        }

        private void textBoxGain2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 2 " + textBoxGain2.Text + "}", 10);
        }

        private void textBoxGain3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 3 " + textBoxGain3.Text + "}", 10);
        }

        private void textBoxGain4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 4 " + textBoxGain4.Text + "}", 10);
        }

        private void textBoxGain5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 5 " + textBoxGain5.Text + "}", 10);
        }

        private void textBoxGain6_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 6 " + textBoxGain6.Text + "}", 10);
        }

        private void textBoxGain7_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SettingCommandActive == false)
                SendCommand("{rxgain 7 " + textBoxGain7.Text + "}", 10);
        }

        #region SonicDataParsing

        /// <summary>
        /// Allocates SonicData and its eight Count and Move slots, then clears the flags. The
        /// arrays must exist before ClearSonicDataStruct runs, because it indexes both of them.
        /// </summary>
        public void InitializeParseSonic()
        {
            SonicData = new structSonicData();
            SonicData.Count = new structSonicValue[8];
            SonicData.Move = new structSonicValue[8];
            ClearSonicDataStruct();
        }

        /// <summary>
        /// Sets TriSonicaVersion to 0 and marks each listed field not present; Tagged flags and
        /// stored values are left as they are. Because Present gates every assignment in
        /// ParseSonicDataLine, none of the cleared fields is updated again until its Present flag
        /// is set.
        /// </summary>
        private void ClearSonicDataStruct()
        {
            TriSonicaVersion = 0;
            SonicData.S.Present = false;
            SonicData.DTheta.Present = false;
            SonicData.DPhi.Present = false;
            SonicData.U.Present = false;
            SonicData.V.Present = false;
            SonicData.W.Present = false;
            SonicData.T.Present = false;
            SonicData.C.Present = false;

            SonicData.TRH_Temp.Present = false;
            SonicData.TRH_Humidity.Present = false;

            SonicData.Humidity.Present = false;
            SonicData.DewPoint.Present = false;
            SonicData.PressureTemp.Present = false;
            SonicData.Pressure.Present = false;
            SonicData.AirDensity.Present = false;

            SonicData.Level_X.Present = false;
            SonicData.Level_Y.Present = false;
            SonicData.Level_Z.Present = false;
            SonicData.Pitch.Present = false;
            SonicData.Roll.Present = false;
            SonicData.Yaw.Present = false;

            SonicData.CompassTemp.Present = false;
            SonicData.Compass_X.Present = false;
            SonicData.Compass_Y.Present = false;
            SonicData.Compass_Z.Present = false;
            SonicData.Compass_Heading.Present = false;
            SonicData.Compass_TrueHeading.Present = false;

            for (int i = 0; i < 8; i++)
            {
                SonicData.Count[i].Present = false;
                SonicData.Move[i].Present = false;
            }
            SonicData.Status.Present = false;
        }

        //Parse Sonic data line and updates sonic data structure
        private void ParseSonicDataLine(string Line)
        {
            // Splits on spaces, dropping empty entries, and parses each token with the current
            // culture; a token that is not a number, such as a tag, becomes 0, and the position
            // logic below skips it.
            char[] delimiterChars = { ' ' };
            string[] tokens = Line.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
            double[] result = new double[tokens.Length];

            //Test Value Validity
            for (int i = 0; i < tokens.Length; i++)
            {
                double test;
                if (double.TryParse(tokens[i], out test))
                    result[i] = test;
                else
                    result[i] = 0;
            }

            // j walks the tokens in a fixed field order. For each field, a tagged and present
            // field first skips one token (its tag), then a present field takes the next token;
            // absent fields use none. Example: S tagged and present, DTheta present and untagged,
            // all else absent, line "S 1.5 270": j skips "S", S becomes 1.5, DTheta becomes 270. A
            // short line leaves the later fields at their old values.
            int j = 0;
            if (j < tokens.Length && SonicData.S.Tagged && SonicData.S.Present) j++;
            if (j < tokens.Length && SonicData.S.Present) SonicData.S.Value = result[j++];
            if (j < tokens.Length && SonicData.S2D.Tagged && SonicData.S2D.Present) j++;
            if (j < tokens.Length && SonicData.S2D.Present) SonicData.S2D.Value = result[j++];
           
            if (j < tokens.Length && SonicData.DTheta.Tagged && SonicData.DTheta.Present) j++;
            if (j < tokens.Length && SonicData.DTheta.Present) SonicData.DTheta.Value = result[j++];
            if (j < tokens.Length && SonicData.DPhi.Tagged && SonicData.DPhi.Present) j++;
            if (j < tokens.Length && SonicData.DPhi.Present) SonicData.DPhi.Value = result[j++];
            
            if (j < tokens.Length && SonicData.U.Tagged && SonicData.U.Present) j++;
            if (j < tokens.Length && SonicData.U.Present) SonicData.U.Value = result[j++];
            if (j < tokens.Length && SonicData.V.Tagged && SonicData.V.Present) j++;
            if (j < tokens.Length && SonicData.V.Present) SonicData.V.Value = result[j++];
            if (j < tokens.Length && SonicData.W.Tagged && SonicData.W.Present) j++;
            if (j < tokens.Length && SonicData.W.Present) SonicData.W.Value = result[j++];
            if (j < tokens.Length && SonicData.T.Tagged && SonicData.T.Present) j++;
            if (j < tokens.Length && SonicData.T.Present) SonicData.T.Value = result[j++];
            if (j < tokens.Length && SonicData.C.Tagged && SonicData.C.Present) j++;
            if (j < tokens.Length && SonicData.C.Present) SonicData.C.Value = result[j++];
            

            if (j < tokens.Length && SonicData.TRH_Temp.Tagged && SonicData.TRH_Temp.Present) j++;
            if (j < tokens.Length && SonicData.TRH_Temp.Present) SonicData.TRH_Temp.Value = result[j++];
            if (j < tokens.Length && SonicData.TRH_Humidity.Tagged && SonicData.TRH_Humidity.Present) j++;
            if (j < tokens.Length && SonicData.TRH_Humidity.Present) SonicData.TRH_Humidity.Value = result[j++];

            if (j < tokens.Length && SonicData.Humidity.Tagged && SonicData.Humidity.Present) j++;
            if (j < tokens.Length && SonicData.Humidity.Present) SonicData.Humidity.Value = result[j++];
            if (j < tokens.Length && SonicData.DewPoint.Tagged && SonicData.DewPoint.Present) j++;
            if (j < tokens.Length && SonicData.DewPoint.Present) SonicData.DewPoint.Value = result[j++];
            if (j < tokens.Length && SonicData.PressureTemp.Tagged && SonicData.PressureTemp.Present) j++;
            if (j < tokens.Length && SonicData.PressureTemp.Present) SonicData.PressureTemp.Value = result[j++];
            if (j < tokens.Length && SonicData.Pressure.Tagged && SonicData.Pressure.Present) j++;
            if (j < tokens.Length && SonicData.Pressure.Present) SonicData.Pressure.Value = result[j++];
            if (j < tokens.Length && SonicData.AirDensity.Tagged && SonicData.AirDensity.Present) j++;
            if (j < tokens.Length && SonicData.AirDensity.Present) SonicData.AirDensity.Value = result[j++];

            if (j < tokens.Length && SonicData.Level_X.Tagged && SonicData.Level_X.Present) j++;
            if (j < tokens.Length && SonicData.Level_X.Present) SonicData.Level_X.Value = result[j++];
            if (j < tokens.Length && SonicData.Level_Y.Tagged && SonicData.Level_Y.Present) j++;
            if (j < tokens.Length && SonicData.Level_Y.Present) SonicData.Level_Y.Value = result[j++];
            if (j < tokens.Length && SonicData.Level_Z.Tagged && SonicData.Level_Z.Present) j++;
            if (j < tokens.Length && SonicData.Level_Z.Present) SonicData.Level_Z.Value = result[j++];
            if (j < tokens.Length && SonicData.Pitch.Tagged && SonicData.Pitch.Present) j++;
            if (j < tokens.Length && SonicData.Pitch.Present) SonicData.Pitch.Value = result[j++];
            if (j < tokens.Length && SonicData.Roll.Tagged && SonicData.Roll.Present) j++;
            if (j < tokens.Length && SonicData.Roll.Present) SonicData.Roll.Value = result[j++];

            if (j < tokens.Length && SonicData.CompassTemp.Tagged && SonicData.CompassTemp.Present) j++;
            if (j < tokens.Length && SonicData.CompassTemp.Present) SonicData.CompassTemp.Value = result[j++];
            if (j < tokens.Length && SonicData.Compass_X.Tagged && SonicData.Compass_X.Present) j++;
            if (j < tokens.Length && SonicData.Compass_X.Present) SonicData.Compass_X.Value = result[j++];
            if (j < tokens.Length && SonicData.Compass_Y.Tagged && SonicData.Compass_Y.Present) j++;
            if (j < tokens.Length && SonicData.Compass_Y.Present) SonicData.Compass_Y.Value = result[j++];
            if (j < tokens.Length && SonicData.Compass_Z.Tagged && SonicData.Compass_Z.Present) j++;
            if (j < tokens.Length && SonicData.Compass_Z.Present) SonicData.Compass_Z.Value = result[j++];
            if (j < tokens.Length && SonicData.Compass_Heading.Tagged && SonicData.Compass_Heading.Present) j++;
            if (j < tokens.Length && SonicData.Compass_Heading.Present) SonicData.Compass_Heading.Value = result[j++];
        }
        #endregion

        /// <summary>
        /// Replaces out-of-range wind values for charting: values at or below -99 or at or above 99
        /// are mapped by the error-limit selection. Index 1 gives 0, index 2 gives -1 or 1, and
        /// index 3 gives -10 or 10; any other index returns the value unchanged. Example: -99.99
        /// with index 3 returns -10.
        /// </summary>
        private double ChartLimitErrorMarker(double WS)
        {
            if (WS <= -99.0)
            {
                switch (comboBoxErrorLimit.SelectedIndex)
                {
                    case 1:
                        WS = 0.0;
                        break;

                    case 2:
                        WS = -1;
                        break;

                    case 3:
                        WS = -10;
                        break;
                }
            }

            if (WS >= 99.0)
            {
                switch (comboBoxErrorLimit.SelectedIndex)
                {
                    case 1:
                        WS = 0.0;
                        break;

                    case 2:
                        WS = 1;
                        break;

                    case 3:
                        WS = 10;
                        break;
                }
            }
            return WS;
        }

        /// <summary>
        /// Keeps each series as a rolling window: the new point is appended, then the oldest is
        /// removed once the count exceeds MaxPlotLength. Example: with MaxPlotLength 100, the 101st
        /// point pushes out point 0.
        /// </summary>
        private void UpdateWindVectorChartSeries(int i, double WS)
        {
            WindVectorChart.Series[i].Points.Add(WS);
            if (WindVectorChart.Series[i].Points.Count > MaxPlotLength) WindVectorChart.Series[i].Points.RemoveAt(0);
        }

        /// <summary>
        /// Maps the mute selection to a threshold of 0.2, 0.5 or 1.0 for indices 1 to 3, and -1.0
        /// for any other index.
        /// </summary>
        private double GetWindSpeedMuteValue()
        {
            double limitValue = -1.0;
            switch (comboBoxWindDirMute.SelectedIndex)
            {
                case 1:
                    limitValue = 0.2;
                    break;

                case 2:
                    limitValue = 0.5;
                    break;

                case 3:
                    limitValue = 1.0;
                    break;
            }
            return limitValue;
        }

        /// <summary>
        /// Allocates one SonicRawDataSize buffer per channel; copy and save stay disabled until a
        /// download has filled the buffers.
        /// </summary>
        private void InitializeRawSignalsTab()
        {
            for (int i = 0; i < NumberOfSonicChannels; i++)
            {
                SonicRawData[i] = new int[SonicRawDataSize];
            }
            buttonRawSignalCopy.IsEnabled = false;
            buttonRawSignalSave.IsEnabled = false;
        }

        /// <summary>
        /// Appends every sample of channels 0 to 7 to series 0 to 7, shifted down by 32768 (a
        /// stored 32768 plots as 0, 40000 as 7232). Points are added, not replaced, so callers
        /// clear the series first. Layout is suspended during the additions, and the axes are
        /// rescaled once at the end.
        /// </summary>
        public void PlotSonicRawData()
        {
            RawSignalChart.SuspendLayout();
            for (int j = 0; j < SonicRawDataSize; j++)
            {
                RawSignalChart.Series[0].Points.Add(SonicRawData[0][j] - 32768);
                RawSignalChart.Series[1].Points.Add(SonicRawData[1][j] - 32768);
                RawSignalChart.Series[2].Points.Add(SonicRawData[2][j] - 32768);
                RawSignalChart.Series[3].Points.Add(SonicRawData[3][j] - 32768);
                RawSignalChart.Series[4].Points.Add(SonicRawData[4][j] - 32768);
                RawSignalChart.Series[5].Points.Add(SonicRawData[5][j] - 32768);
                RawSignalChart.Series[6].Points.Add(SonicRawData[6][j] - 32768);
                RawSignalChart.Series[7].Points.Add(SonicRawData[7][j] - 32768);
            }
            RawSignalChart.ChartAreas[0].RecalculateAxesScale();
            RawSignalChart.ResumeLayout();
        }

        /// <summary>
        /// Fills SonicRawData from an rxdata reply. Everything up to and including the first '{' is
        /// dropped, and the rest is split into CRLF-separated lines. Lines with exactly nine
        /// space-separated tokens are read as a sample number followed by channel values. Every
        /// other line is ignored.
        /// </summary>
        private void ProcessSonicRawData(string Buffer)
        {
            int idx = Buffer.IndexOf('{');
            if (idx >= 0)
                Buffer = Buffer.Remove(0, idx + 1);

            char[] delimiterChars = { ' ' };
            string[] sampleTokens = Buffer.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in sampleTokens)
            {
                string[] datatokens = item.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
                if (datatokens.Length == 9)
                {
                    int samplenumber = Convert.ToInt32(datatokens[0]);
                    for (int i = 0; i < NumberOfSonicChannels; i++)
                    {
                        // The sample number is used directly as the buffer index, so it must lie
                        // between 0 and SonicRawDataSize - 1. Convert.ToInt32 throws on a token
                        // that is not an integer.
                        SonicRawData[i][samplenumber] = Convert.ToInt32(datatokens[i + 1]);
                    }
                }
            }
        }

        public void GetRawSonicData()
        {                      
            // The reply string from the escalated rxdata command, with both values at 10000, is
            // parsed before plotting, so the plot shows the freshly filled buffers.
            ProcessSonicRawData(SendEscalatedCommand("{rxdata 0}", 10000, 10000));
            PlotSonicRawData();
        }

        public void ClearRawSonicData()
        {
            // Needed before each new plot, because PlotSonicRawData appends to the existing
            // points.
            for (int i = 0; i < NumberOfSonicChannels; i++)
            {
                RawSignalChart.Series[i].Points.Clear();
            }
        }

        private void buttonRawSignalDownload_Click(object sender, RoutedEventArgs e)
        {
            // The series are cleared before the download so repeated downloads replace the plot
            // instead of extending it; copy and save are enabled only afterwards.
            ClearRawSonicData();
            GetRawSonicData();

            buttonRawSignalCopy.IsEnabled = true;
            buttonRawSignalSave.IsEnabled = true;
        }

        /// <summary>
        /// Each raw-signal checkbox shows or hides the series with the same index; the data stays
        /// in the series either way.
        /// </summary>
        private void checkBoxRawSignal0_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[0].Enabled = true;
        }

        private void checkBoxRawSignal1_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[1].Enabled = true;
        }

        private void checkBoxRawSignal2_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[2].Enabled = true;
        }

        private void checkBoxRawSignal3_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[3].Enabled = true;
        }

        private void checkBoxRawSignal4_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[4].Enabled = true;
        }

        private void checkBoxRawSignal5_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[5].Enabled = true;
        }

        private void checkBoxRawSignal6_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[6].Enabled = true;
        }

        private void checkBoxRawSignal7_Checked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[7].Enabled = true;
        }

        private void checkBoxRawSignal0_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[0].Enabled = false;
        }

        private void checkBoxRawSignal1_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[1].Enabled = false;
        }

        private void checkBoxRawSignal2_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[2].Enabled = false;
        }

        private void checkBoxRawSignal3_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[3].Enabled = false;
        }

        private void checkBoxRawSignal4_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[4].Enabled = false;
        }

        private void checkBoxRawSignal5_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[5].Enabled = false;
        }

        private void checkBoxRawSignal6_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[6].Enabled = false;
        }

        private void checkBoxRawSignal7_Unchecked(object sender, RoutedEventArgs e)
        {
            RawSignalChart.Series[7].Enabled = false;
        }

        /// <summary>
        /// Builds one line per sample: the sample index, then channels 0 to 6 each followed by a
        /// tab, then channel 7 and a newline. Example row: "0\t32768\t…\t32770\n". Only channels 0
        /// to 7 are written.
        /// </summary>
        private string CreateRawDataString()
        {
            string buffer = "";
            for (int i = 0; i < SonicRawDataSize; i++)
            {
                buffer = buffer + i + "\t";
                for (int j = 0; j < 7; j++)
                {
                    buffer = buffer + SonicRawData[j][i] + "\t";
                }
                buffer = buffer + SonicRawData[7][i] + "\n";
            }
            return buffer;
        }

        private void buttonRawSignalCopy_Click(object sender, RoutedEventArgs e)
        {
            string buffer = CreateRawDataString();
            System.Windows.Clipboard.SetDataObject(buffer);
        }

        private void buttonRawSignalSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            Stream myStream;
            saveFileDialog.Filter = "Text Files|*.txt";
            saveFileDialog.Title = "Save Raw Singla Data To File";
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.AddExtension = true;
            // Cancelling the dialog writes nothing. On OK, the same text used for the clipboard is
            // ASCII-encoded and written to the chosen file, replacing its contents after the
            // overwrite prompt.
            DialogResult dr = saveFileDialog.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                myStream = saveFileDialog.OpenFile();
                string buffer = CreateRawDataString();
                byte[] bytedata = ASCIIEncoding.ASCII.GetBytes(buffer);
                myStream.Write(bytedata, 0, bytedata.Length);
                myStream.Close();
            }
        }

        /// <summary>
        /// Resets both flags that gate line handling and calibration waiting, then rebuilds the
        /// sonic data structure so every field starts not present.
        /// </summary>
        public void InitializeSerialPort()
        {
            CommandInProcess = false;
            CalibrationInProgress = false;

            InitializeParseSonic();
        }

        public void PopulateCOMPortBox()
        {
            // Ports are appended without clearing the existing items, so a second call lists each
            // port again.
            foreach (string portname in System.IO.Ports.SerialPort.GetPortNames())
            {
                Port_comboBox.Items.Add(portname);
            }
        }
   
        /// <summary>
        /// Sorts each received line using CommandInProcess as state. A line starting with '}', or
        /// containing "&gt; exit" or "&gt;  exit", ends a command reply. A line starting with '{'
        /// or '&gt;' starts one. Any other line is treated as measurement data, but only outside a
        /// reply and only when it does not start with '\r' or '.'. The first character is read
        /// directly, so callers must pass a non-empty line.
        /// </summary>
        private void ProcessLineData(string Line)
        {
            if ((Line[0] == '}') || ((Line.Contains("> exit")) || (Line.Contains(">  exit"))))
            {
                CommandInProcess = false;
            }
            else
                if ((Line[0] == '{') || (Line[0] == '>'))
                {
                    CommandInProcess = true;
                }
                else
                    if ((CommandInProcess == false) && (Line[0] != '\r') && (Line[0] != '.') )
                    {
                        ParseSonicDataLine(Line);
                        // Post queues the three chart updates on the UI context asynchronously, so
                        // this method returns without waiting for them to read SonicData.
                        uiContext.Post(UpdateWindSpeedDirectionGraphDials, null);
                        uiContext.Post(UpdateWindSpeedDirectionGraph, null);
                        uiContext.Post(UpdateWindVectorChart, null);
                    }
        }
    }
}
