/*
 * Runs two long device operations on BackgroundWorker threads so the window stays responsive:
 * calibration at a given temperature and humidity, and sending a .bin update file through the
 * terminal control. For calibration, the button handler parses the two text boxes and
 * TriSonicaCalibrate shows the progress controls and starts a worker. That worker sends the
 * command, reports timed progress steps and then waits on CalibrationInProgress. The update worker
 * pauses automatic terminal processing, asks the device for update mode, streams the file and
 * restores the terminal's timeout and processing. Progress handlers copy each reported percentage
 * and text into the matching bar and label.
 */
namespace Trisonica
{
    using System.Drawing;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Windows;
    using System.ComponentModel;
    using System.IO;
    using System.IO.Ports;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Forms;
    using Rebex.TerminalEmulation;
    using Newtonsoft.Json;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        public int JSON_Level;
        JSONCmdResponse JSON_TestResult;

        TerminalControl terminalControl;
        string received_data;

        private const int SonicProcessedDataSize = 512;
        private string CalibrationTemp;
        private string CalibrationHumidity;
        private string CalibrationSerialNumber;

        public structSonicData SonicData = new structSonicData();
        #region Variables

        const int MaxPlotLength = 600;

        const int NumberOfSonicChannels = 8;
        const int SonicRawDataSize = 380;

        bool CommandInProcess = false;
        /// <summary>
        /// After its last progress step the calibration worker spins on this flag, so it must
        /// become false from another thread before that worker can finish; the calibration
        /// completion handler also clears it when the worker threw.
        /// </summary>
        bool CalibrationInProgress = false;

        FileStream LogFileStream;
        System.Windows.Media.Brush LogButtonDefaultBrush;


        TriSonicaUserModeEnum TriSonicaUserMode;

        SerialPort serialPort;
        SynchronizationContext uiContext;

        #endregion

        #region TriSonicaCalibrate Thread Control

        /// <summary>
        /// Runs on the worker thread, not the UI thread. e.Argument is the object[] { Temp, RH }
        /// built by TriSonicaCalibrate, so index 0 is temperature and index 1 is humidity.
        /// </summary>
        private void TriSonicaCalibrate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int WaitTime;

            // Kept in a field so the progress calls below can reach the worker that raised this
            // event.
            TriSonicaCalibrateBackgroundWorker = sender as BackgroundWorker;

            TriSonicaCalibrateBackgroundWorker.ReportProgress(0, "Starting Calibration");
            Thread.Sleep(1000);

            object[] dataArray = e.Argument as object[];

            // The doubles go through ToString and TryParse in the same current culture, so they
            // come back as they went in; a failed parse leaves the value at 0.
            double temperature; double.TryParse(dataArray[0].ToString(), out temperature);
            double humidity; double.TryParse(dataArray[1].ToString(), out humidity);

            // Ten sleeps follow the command. Below version 1.5 that is 10 × 1100 = 11000 ms, and
            // from 1.5 up it is 10 × 3100 = 31000 ms, plus the 1 s pauses at start and end.
            WaitTime = 1100;
            if (TriSonicaVersion >= 1.5)
                WaitTime = 3100;

            // Sent before the progress steps, so the timed steps run while the device works on the
            // command.
            SendCalibrateCommand(temperature, humidity);

            TriSonicaCalibrateBackgroundWorker.ReportProgress(10, "Calibrating - 10%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(20, "Calibrating - 20%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(30, "Calibrating - 30%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(40, "Calibrating - 40%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(50, "Calibrating - 50%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(60, "Calibrating - 60%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(70, "Calibrating - 70%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(80, "Calibrating - 80%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(90, "Calibrating - 90%");
            Thread.Sleep(WaitTime);
            TriSonicaCalibrateBackgroundWorker.ReportProgress(100, "Calibrating - 100%");
            Thread.Sleep(WaitTime);

            // A busy wait with no sleep: the worker does not complete, and RunWorkerCompleted does
            // not run, until the flag is false.
            while (CalibrationInProgress) { }

            TriSonicaCalibrateBackgroundWorker.ReportProgress(100, "Calibration Complete");
            Thread.Sleep(1000);
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so the
        /// controls can be set directly. UserState is always one of the strings passed to
        /// ReportProgress.
        /// </summary>
        private void TriSonicaCalibrate_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBarCalibrate.Value = e.ProgressPercentage;
            labelProgressCalibrate.Content = e.UserState.ToString();
        }

        /// <summary>
        /// On error the flag is cleared and a message shown; on success the settings are reread.
        /// Either way the progress controls are hidden again.
        /// </summary>
        private void TriSonicaCalibrate_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                CalibrationInProgress = false;
                System.Windows.MessageBox.Show("Calibration failed: " + e.Error.Message, "Calibration Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                UpdateSettings();
            }

            progressBarCalibrate.IsEnabled = false;
            progressBarCalibrate.Visibility = System.Windows.Visibility.Hidden;
            labelProgressCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// A new worker is made on each call, and its three handlers are attached before
        /// RunWorkerAsync so no event is missed.
        /// </summary>
        void TriSonicaCalibrate(double Temp, double RH)
        {
            progressBarCalibrate.IsEnabled = true;
            progressBarCalibrate.Visibility = System.Windows.Visibility.Visible;
            labelProgressCalibrate.Visibility = System.Windows.Visibility.Visible;

            var worker = new BackgroundWorker();
            // Needed because ReportProgress throws InvalidOperationException when progress
            // reporting is off.
            worker.WorkerReportsProgress = true;
            worker.DoWork += TriSonicaCalibrate_DoWork;
            worker.ProgressChanged += TriSonicaCalibrate_ProgressChanged;
            worker.RunWorkerCompleted += TriSonicaCalibrate_RunWorkerCompleted;
            worker.RunWorkerAsync(new object[] { Temp, RH });
        }

        // Both Calibrate buttons (Settings and Factory tabs): the two tabs' boxes mirror each other
        private void buttonCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Both boxes must be non-empty. Invariant culture means '.' is the decimal mark, so
            // "25.5" gives 25.5, while "25,5" fails to parse and the click silently does nothing.
            if ((textBoxSettingsCalTemp.Text.Length > 0) && (textBoxSettingsCalRH.Text.Length > 0))
            {
                double Temp; bool TempValid = double.TryParse(textBoxSettingsCalTemp.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out Temp);
                double RH; bool RHValid = double.TryParse(textBoxSettingsCalRH.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out RH);
                if (TempValid && RHValid)
                    TriSonicaCalibrate(Temp, RH);
            }
        }


        #endregion

        private void buttonBrowseUpdateFileName_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".bin";
            openFileDialog.Filter = "BIN Files (*.bin)|*.bin";

            // The WinForms dialog is used; the text box only changes when the user confirms with
            // OK.
            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                textBoxUpdateFile.Text = openFileDialog.FileName;
            }
        }

        #region TriSonicaFileUpdate Thread Control

        /// <summary>
        /// e.Argument is the file path taken with ToString. TransferError is shared state that
        /// records whether any step below failed.
        /// </summary>
        private void TriSonicaFileUpdate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            TransferError = false;
            TriSonicaFileUpdateBackgroundWorker = sender as BackgroundWorker;

            // Stays off until one of the two restore points below: the prompt-failure catch or the
            // end of this method.
            DisableTerminalAutomaticProcessing();

            SendCtrlC();
            System.Threading.Thread.Sleep(250);

            // The caller's timeout is saved so it can be restored; 30000 ms bounds the wait for
            // the device's update prompt.
            int temporaryTimeout = terminalControl.Scripting.Timeout;
            terminalControl.Scripting.Timeout = 30000;
            terminalControl.Scripting.Send("programupdate YES\r");
            try
            {
                // Blocks until the terminal shows text ending in "abort)\r\n", which is treated as
                // the device being ready for the transfer.
                terminalControl.Scripting.ReadUntil("abort)\r\n");
            }
            catch (Rebex.TerminalEmulation.TerminalException)
            {
                // No update prompt: not a transfer, so nothing is written after it
                TransferError = true;
                EnableTerminalAutomaticProcessing();
                terminalControl.Scripting.Timeout = temporaryTimeout;
                // Rethrowing ends the worker with the exception in RunWorkerCompleted's e.Error,
                // after processing and timeout have been restored.
                throw;
            }

            System.Threading.Thread.Sleep(250);

            // The transfer uses 1024-byte blocks.
            terminalControl.Transfers.BlockSize = FileTransferBlockSize.Size1024;

            TriSonicaFileUpdateBackgroundWorker.ReportProgress(0, "Beginning Transfer");
            // The sender is disposed when this block ends, after Finish has run.
            using (var fileSender = terminalControl.Transfers.StartSender())
            {
                try
                {
                    // A failure here is not rethrown: it sets TransferError and reports a negative
                    // code from -1 to -6 with a status text, then the code goes on to Finish.
                    fileSender.Send(e.Argument.ToString());
                }
                catch (Rebex.TerminalEmulation.TerminalException terminalException)
                {
                    TransferError = true;
                    switch (terminalException.Status)
                    {
                        case TerminalExceptionStatus.OperationFailure:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-1, "Operation Failure");
                            break;
                        case TerminalExceptionStatus.ProcessingError:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-2, "Processing Error");
                            break;
                        case TerminalExceptionStatus.ReceivingError:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-3, "Receiving Error");
                            break;
                        case TerminalExceptionStatus.Timeout:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-4, "Timeout");
                            break;
                        case TerminalExceptionStatus.UnclassifiableError:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-5, "UnclassifiableError");
                            break;
                        default:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-6, "Unknown Error");
                            break;
                    }
                    terminalControl.Scripting.Send("aaa");
                }
                try
                {
                    // Called even when Send failed. Its own failures use the same codes with a
                    // "Finished :" prefix, so the label shows which stage failed.
                    fileSender.Finish();
                }
                catch (Rebex.TerminalEmulation.TerminalException terminalException)
                {
                    TransferError = true;
                    switch (terminalException.Status)
                    {
                        case TerminalExceptionStatus.OperationFailure:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-1, "Finished : Operation Failure");
                            break;
                        case TerminalExceptionStatus.ProcessingError:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-2, "Finished : Processing Error");
                            break;
                        case TerminalExceptionStatus.ReceivingError:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-3, "Finished : Receiving Error");
                            break;
                        case TerminalExceptionStatus.Timeout:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-4, "Finished : Timeout");
                            break;
                        case TerminalExceptionStatus.UnclassifiableError:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-5, "Finished : UnclassifiableError");
                            break;
                        default:
                            TriSonicaFileUpdateBackgroundWorker.ReportProgress(-6, "Finished : Unknown Error");
                            break;
                    }
                }
            }
            // Only a clean transfer reports 100, after a short pause.
            if (TransferError == false)
            {
                System.Threading.Thread.Sleep(500);
                TriSonicaFileUpdateBackgroundWorker.ReportProgress(100, "Updating Parameters");
            }

            // Runs whether or not the transfer failed, because the send errors above were caught
            // rather than rethrown.
            EnableTerminalAutomaticProcessing();
            terminalControl.Scripting.Timeout = temporaryTimeout;

            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Negative error codes from the update worker are written to the bar just like normal
        /// percentages, and the text goes to the label.
        /// </summary>
        private void TriSonicaFileUpdate_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBarProgramUpdate.Value = e.ProgressPercentage;
            labelProgressUpdateFile.Content = e.UserState.ToString();
        }



        #endregion
    }
}
