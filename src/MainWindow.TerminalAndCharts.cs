/*
 * Builds and drives the serial terminal and the live chart tabs of the main window.
 * InstallTerminalWindow hosts a Rebex TerminalControl inside a WPF panel, the open and close
 * methods bind it to or unbind it from a serial channel, and TerminalDataReceived passes received
 * text to WriteData once the first line end has arrived. The update methods taking an object State
 * push the current SonicData readings into their chart or gauges, while the Initialize methods and
 * the clear button fill each rolling series with MaxPlotLength zeros so the series start at equal
 * length. The signals tab downloads two blocks of per-channel samples into SonicFilteredData and
 * SonicEnvelopeData, plots them as sixteen series and exports them as tab-separated text, and
 * three error-limit combo boxes on different tabs mirror one selection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Forms;
using System.IO.Ports;
using System.Windows.Automation.Peers;
using Newtonsoft.Json.Linq;
using System.Windows.Markup;
using System.Windows.Input;
using Microsoft.Win32;
using Rebex.TerminalEmulation;
using Clipboard = System.Windows.Clipboard;
using System.Windows.Forms.Integration;
using System.Windows.Forms.DataVisualization.Charting;
using CircularGauge;

namespace Trisonica
    {
    /// <summary>
    /// Main window of the Trisonica application.
    /// </summary>
    public partial class MainWindow : Window
        { 
        #region Terminal management
        //=========================================================================================================================
        void InstallTerminalWindow ()
            {
            // The Rebex control is a Windows Forms control, so it is wrapped in a WindowsFormsHost
            // before it can sit in the WPF panel RebexTerminalControl; terminalControl is kept in
            // a field because every other terminal method here works on it.
            WindowsFormsHost RebexFormHost = new System.Windows.Forms.Integration.WindowsFormsHost ();
            
            terminalControl = new TerminalControl ();
            RebexFormHost.Child = terminalControl;

            RebexTerminalControl.Children.Add (RebexFormHost);

            // ANSI emulation with auto-wrap and application cursor-key mode; the settings below
            // fix cursors, font, scrollback and input behaviour before any channel is bound.
            terminalControl.Options.TerminalType = TerminalType.Ansi;
            terminalControl.Options.ColorScheme = ColorScheme.Standard;
            terminalControl.Options.AutoWrapMode = AutoWrapMode.Enabled;
            terminalControl.Options.CursorKeyMode = CursorKeyMode.Application;
            // AutoAdjustTerminalSize lets the control fit the terminal to the space the host gives
            // it.
            terminalControl.AutoAdjustTerminalSize = true;
            terminalControl.EnableMouseWheel = true;
            terminalControl.Cursor = System.Windows.Forms.Cursors.IBeam;
            terminalControl.CursorMouse = System.Windows.Forms.Cursors.Arrow;
            terminalControl.CursorText = System.Windows.Forms.Cursors.IBeam;
            // Up to 10000 lines of history are kept even though the scroll bar is turned off
            // below.
            terminalControl.HistoryMaxLength = 10000;
            // Mouse paste is off while keyboard input is on, so text reaches the channel only by
            // typing.
            terminalControl.MousePasteEnabled = false;
            terminalControl.Name = "terminalControl";
            terminalControl.Recorder = null;
            terminalControl.Font = new System.Drawing.Font ("Consolas", 10.0f);
            terminalControl.ScrollBarEnabled = false;
            terminalControl.UserInputEnabled = true;

            // Scripting reads are not trimmed and use a timeout of 100.
            terminalControl.Scripting.TrimReadUntilResponse = false;
            terminalControl.Scripting.Timeout = 100;
            // Starts with a 160-column, 50-row screen, cleared so nothing shows before the first
            // connection.
            terminalControl.SetScreenSize (160, 50);
            terminalControl.Screen.Clear ();

            // Subscribed here only once, so this method must run only once per window or each
            // YModem progress change would reach YModemProgressStateChanged more than once.
            terminalControl.Transfers.TransferProgressChanged += YModemProgressStateChanged;
            }

        //=========================================================================================================================
        private void CloseTerminalWindowSerialPort ()
            {
            // Closing does nothing when no channel exists; unbinding and dropping the channel
            // reference happen only while the underlying port is open, so a channel whose port is
            // already closed stays in _serialPort.
            if (_serialPort != null)
                {
                if (_serialPort.Port.IsOpen)
                    {
                    // Unbind detaches the channel from the control; clearing _serialPort
                    // afterwards makes the null check above skip any later close.
                    terminalControl.Unbind ();
                    _serialPort = null;
                    }
                }
            }

        //=========================================================================================================================
        private bool OpenTerminalWindowSerialPort (string PortName, int BaudRate, Parity Parity)
            {
            // Clears the screen before each new connection so output from a previous session is
            // not mixed in.
            terminalControl.Screen.Clear ();

            // Data bits follow parity: 8 bits with Parity.None and 7 bits with any other parity,
            // always with one stop bit. Example: a call with 115200 and Parity.Even opens 7 data
            // bits, even parity, one stop bit.
            int DataBits = 7;
            if (Parity == Parity.None)
                DataBits = 8;

            // Any exception from creating the channel or binding to it becomes a message box that
            // reports the port as in use, and a false result; callers must check the result before
            // using the terminal.
            try
                {
                // Create a new channel with the required parameters.
                _serialPort = new Rebex.TerminalEmulation.SerialPortChannel
                    (
                    PortName,
                    BaudRate,
                    Parity,
                    DataBits,
                    System.IO.Ports.StopBits.One);

                // Bind TerminalControl to it.
                terminalControl.Bind (_serialPort);
                // Removing before adding keeps exactly one TerminalDataReceived subscription
                // however often the port is reopened; without it each reopen would deliver every
                // chunk to WriteData one more time.
                terminalControl.DataReceived -= TerminalDataReceived;
                terminalControl.DataReceived += TerminalDataReceived;
                
                return true;
                }
            catch
                {
                System.Windows.MessageBox.Show ("Cannot Open " + PortName, "Port In Use");
                return false;
                }
            }

        //=========================================================================================================================
        private void EnableTerminalAutomaticProcessing ()
            {
            // Automatic mode lets the control read and render the channel's data itself; keyboard
            // input is turned back on together with it.
            terminalControl.SetDataProcessingMode (DataProcessingMode.Automatic);
            terminalControl.UserInputEnabled = true;
            }

        //=========================================================================================================================
        private void DisableTerminalAutomaticProcessing ()
            {
            // The mode is switched to None only when it is currently Automatic, so any other mode
            // already set is left alone; user input is disabled in every case.
            if (terminalControl.DataProcessingMode == DataProcessingMode.Automatic)
                terminalControl.SetDataProcessingMode (DataProcessingMode.None);
            terminalControl.UserInputEnabled = false;
            }

        //=========================================================================================================================
        private void TerminalDataReceived (object sender, DataReceivedEventArgs e)
            {
            // Until FirstEOLFound is set, chunks are discarded, so a partial first line from a
            // device that was already sending is never passed on.
            string ReceivedData = e.StrippedData;
            if (FirstEOLFound)
                {
                WriteData (ReceivedData);
                }
            else
                {
                // On the first chunk holding a newline, everything before it is dropped and the
                // flag is set; Remove(0, Index) keeps the newline itself. Example: "23.1\nS 1.2"
                // gives Index 4 and passes "\nS 1.2" to WriteData. A chunk without a newline
                // arriving before the flag is set is lost entirely.
                int Index = ReceivedData.IndexOf ('\n');
                if (Index >= 0)
                    {
                    FirstEOLFound = true;
                    ReceivedData = ReceivedData.Remove (0, Index);
                    WriteData (ReceivedData);
                    }
                }
            }

        //=========================================================================================================================
        public void UpdateTriSonicaVersion (string Value)
            {
            // An empty string leaves TriSonicaVersion and the calibration controls unchanged.
            if (Value != "")
                {
                int Index = 0;
                // Splits on dots and spaces and reads the first three numeric fields; a leading
                // separator yields an empty first field, which is skipped once. Example: " 1.2.5"
                // splits into "", "1", "2", "5", so Index starts at 1. Fewer than three fields, or
                // a non-numeric one, throws from the indexing or Convert.ToInt32.
                string[] Words = Value.Split ('.', ' ');
                if (Words[0] == "")
                    Index++;
                int v1 = Convert.ToInt32 (Words[Index++]);
                int v2 = Convert.ToInt32 (Words[Index++]);
                int v3 = Convert.ToInt32 (Words[Index++]);
                // The fields are combined as v1 + v2/10 + v3/100, so "1.2.5" gives 1 + 0.2 + 0.05
                // = 1.25.
                TriSonicaVersion = v1 + v2 / 10.0 + v3 / 100.0;

                // Calibration temperature, humidity and button are enabled only at a combined
                // version of 1.2 or higher: 1.25 enables them, 1.1 disables them.
                if (TriSonicaVersion >= 1.2)
                    {
                    textBoxSettingsCalTemp.IsEnabled = true;
                    textBoxSettingsCalRH.IsEnabled = true;
                    buttonSettingsCalibrate.IsEnabled = true;
                    }
                else
                    {
                    textBoxSettingsCalTemp.IsEnabled = false;
                    textBoxSettingsCalRH.IsEnabled = false;
                    buttonSettingsCalibrate.IsEnabled = false;
                    }
                }
            }
        #endregion

        #region Wind Vectors Tab
        //=========================================================================================================================
        private void InitializeWindVectorsTab ()
            {
            // initialize the data buffer with some values
            for (int i = 0; i < MaxPlotLength; i++)
                {
                // Each of the three component series (0, 1 and 2, as the U, V and W check boxes
                // map them) starts with MaxPlotLength zero points so the plot begins at full
                // width.
                WindVectorChart.Series[0].Points.Add (new double[] { 0 });
                WindVectorChart.Series[1].Points.Add (new double[] { 0 });
                WindVectorChart.Series[2].Points.Add (new double[] { 0 });
                }
            }
        //=========================================================================================================================
        private void UpdateWindVectorChart (object State)
            {
            // SuspendUpdates and ResumeUpdates bracket all changes so the chart redraws once per
            // call rather than once per point.
            WindVectorChart.Series.SuspendUpdates ();

            // add the new values
            if (SonicData.U.Present)
                {
                // Only components marked Present are plotted; each value first passes through
                // ChartLimitErrorMarker and is then handed to UpdateWindVectorChartSeries with its
                // series index.
                UpdateWindVectorChartSeries (0, ChartLimitErrorMarker (SonicData.U.Value));
                }
            if (SonicData.V.Present)
                {
                UpdateWindVectorChartSeries (1, ChartLimitErrorMarker (SonicData.V.Value));
                }
            if (SonicData.W.Present)
                {
                UpdateWindVectorChartSeries (2, ChartLimitErrorMarker (SonicData.W.Value));
                }
            // The Y axis is rescaled after the new points so it follows the values currently
            // shown.
            WindVectorChart.ChartAreas[0].RecalculateAxesScale ();
            WindVectorChart.Series.ResumeUpdates ();
            }
        //==========================================================================================================
        private void checkBoxGraphU_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            // Check boxes only show or hide a series; its points keep being updated while it is
            // hidden.
            WindVectorChart.Series[0].Enabled = true;
            }
        //=========================================================================================================================
        private void checkBoxGraphV_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            WindVectorChart.Series[1].Enabled = true;
            }
        //=========================================================================================================================
        private void checkBoxGraphW_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            WindVectorChart.Series[2].Enabled = true;
            }
        //=========================================================================================================================
        private void checkBoxGraphU_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            WindVectorChart.Series[0].Enabled = false;
            }
        //=========================================================================================================================
        private void checkBoxGraphV_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            WindVectorChart.Series[1].Enabled = false;
            }
        //=========================================================================================================================
        private void checkBoxGraphW_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            WindVectorChart.Series[2].Enabled = false;
            }
        //=========================================================================================================================
        private void comboBoxVectorErrorLimit_SelectionChanged (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
            // The error-limit boxes on the vector, speed-graph and dial tabs mirror one selection.
            // The null checks cover SelectionChanged firing while the window is still loading,
            // before the other boxes exist. Setting an index that already matches raises no
            // further SelectionChanged, so the cross-updates stop after one round.
            if (comboBoxErrorLimit != null)
                {
                comboBoxErrorLimit.SelectedIndex = comboBoxVectorErrorLimit.SelectedIndex;
                }
            if (comboBoxWSGErrorLimit != null)
                {
                comboBoxWSGErrorLimit.SelectedIndex = comboBoxVectorErrorLimit.SelectedIndex;
                }
            }
        #endregion

        #region Wind Speed Graph Plot
        /// <summary>
        /// Prepares the speed and direction graph: six series prefilled with MaxPlotLength zeros
        /// and four chart areas stacked vertically.
        /// </summary>
        private void InitializeSpeedDirectionGraphTab ()
            {
            // initialize the data buffer with some values
            for (int i = 0; i < MaxPlotLength; i++)
                {
                // All six series get the same number of points here; UpdateWindSpeedDirectionGraph
                // relies on this when it trims all six by checking only series 0.
                WindGraph.Series[0].Points.Add (new double[] { 0 });
                WindGraph.Series[1].Points.Add (new double[] { 0 });
                WindGraph.Series[2].Points.Add (new double[] { 0 });
                WindGraph.Series[3].Points.Add (new double[] { 0 });
                WindGraph.Series[4].Points.Add (new double[] { 0 });
                WindGraph.Series[5].Points.Add (new double[] { 0 });
                }

            // Areas 1 and 2 get fixed Y ranges, 0 to 360 and -90 to 90, and are never rescaled;
            // areas 0 and 3 are rescaled on each update instead.
            WindGraph.ChartAreas[1].AxisY.Minimum = 0.0;
            WindGraph.ChartAreas[1].AxisY.Maximum = 360.0;
            WindGraph.ChartAreas[2].AxisY.Minimum = -90.0;
            WindGraph.ChartAreas[2].AxisY.Maximum = 90.0;
            // Only the secondary Y axis of area 3 loses its major grid lines.
            WindGraph.ChartAreas[3].AxisY2.MajorGrid.Enabled = false;

            // Positions are percentages of the chart: four areas each 23 high at Y = 0, 23, 46 and
            // 69, so the stack ends at 92, each 95 wide.
            WindGraph.ChartAreas[0].Position.Y = 0.0F;
            WindGraph.ChartAreas[1].Position.Y = 23.0F;
            WindGraph.ChartAreas[2].Position.Y = 46.0F;
            WindGraph.ChartAreas[3].Position.Y = 69.0F;
            WindGraph.ChartAreas[0].Position.Height = 23.0F;
            WindGraph.ChartAreas[1].Position.Height = 23.0F;
            WindGraph.ChartAreas[2].Position.Height = 23.0F;
            WindGraph.ChartAreas[3].Position.Height = 23.0F;
            WindGraph.ChartAreas[0].Position.Width = 95.0F;
            WindGraph.ChartAreas[1].Position.Width = 95.0F;
            WindGraph.ChartAreas[2].Position.Width = 95.0F;
            WindGraph.ChartAreas[3].Position.Width = 95.0F;
            }
        //=========================================================================================================================
        private void UpdateWindSpeedDirectionGraph (object State)
            {
            WindGraph.Series.SuspendUpdates ();

            // add the new values
            WindGraph.Series[0].Enabled = SonicData.S.Present;
            // Each series is shown only while its reading is present in the latest data, so a
            // value absent from the device output hides its trace.
            WindGraph.Series[1].Enabled = SonicData.S2D.Present;
            WindGraph.Series[2].Enabled = SonicData.DTheta.Present;
            WindGraph.Series[3].Enabled = SonicData.DPhi.Present;
            WindGraph.Series[4].Enabled = SonicData.T.Present;
            WindGraph.Series[5].Enabled = SonicData.Humidity.Present;

            // A point goes into all six series on every call, present or not, which keeps their
            // lengths equal; only S and S2D pass through ChartLimitErrorMarker, the direction,
            // temperature and humidity values are plotted as read.
            WindGraph.Series[0].Points.Add (new double[] { ChartLimitErrorMarker (SonicData.S.Value) });
            WindGraph.Series[1].Points.Add (new double[] { ChartLimitErrorMarker (SonicData.S2D.Value) });
            WindGraph.Series[2].Points.Add (new double[] { SonicData.DTheta.Value });
            WindGraph.Series[3].Points.Add (new double[] { SonicData.DPhi.Value });
            WindGraph.Series[4].Points.Add (new double[] { SonicData.T.Value });
            WindGraph.Series[5].Points.Add (new double[] { SonicData.Humidity.Value });

            // Only areas 0 and 3 are rescaled because areas 1 and 2 keep the fixed ranges set in
            // InitializeSpeedDirectionGraphTab.
            WindGraph.ChartAreas[0].RecalculateAxesScale ();
            WindGraph.ChartAreas[3].RecalculateAxesScale ();

            // Rolling window: once series 0 exceeds MaxPlotLength the oldest point of every series
            // is dropped. One check suffices because all six grow and shrink together; with
            // MaxPlotLength of, say, 500 each call takes the count from 500 to 501 and back to
            // 500.
            if (WindGraph.Series[0].Points.Count > MaxPlotLength)
                {
                WindGraph.Series[0].Points.RemoveAt (0);
                WindGraph.Series[1].Points.RemoveAt (0);
                WindGraph.Series[2].Points.RemoveAt (0);
                WindGraph.Series[3].Points.RemoveAt (0);
                WindGraph.Series[4].Points.RemoveAt (0);
                WindGraph.Series[5].Points.RemoveAt (0);
                }
            // Areas 0 to 2 are aligned to area 3 so their plot regions and X positions line up
            // with the bottom area.
            WindGraph.ChartAreas[0].AlignWithChartArea = WindGraph.ChartAreas[3].Name;
            WindGraph.ChartAreas[1].AlignWithChartArea = WindGraph.ChartAreas[3].Name;
            WindGraph.ChartAreas[2].AlignWithChartArea = WindGraph.ChartAreas[3].Name;

            WindGraph.Series.ResumeUpdates ();
            }
        //=========================================================================================================================
        private void comboBoxWSGErrorLimit_SelectionChanged (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
            // Same mirroring as the vector tab's handler, driven from the speed-graph tab's box.
            if (comboBoxErrorLimit != null)
                {
                comboBoxErrorLimit.SelectedIndex = comboBoxWSGErrorLimit.SelectedIndex;
                }
            if (comboBoxVectorErrorLimit != null)
                {
                comboBoxVectorErrorLimit.SelectedIndex = comboBoxWSGErrorLimit.SelectedIndex;
                }
            }
        #endregion

        #region Wind Speed Dial Plot
        //=========================================================================================================================
        private void InitializeSpeedDirectionDialTab ()
            {
            // Clears first so calling this again does not stack a second set of zeros onto
            // existing points.
            WindSpeedChart.Series[0].Points.Clear ();
            WindSpeedChart.Series[1].Points.Clear ();
            // initialize the data buffer with some values
            for (int i = 0; i < MaxPlotLength; i++)
                {
                WindSpeedChart.Series[0].Points.Add (new double[] { 0 });
                WindSpeedChart.Series[1].Points.Add (new double[] { 0 });
                }

            // Both direction dials start at 0.
            WindDirectionGauge.CurrentValue = 0.0;
            VertWindDirectionGauge.CurrentValue = 0.0;
            }
        //==========================================================================================================================
        private void comboBoxWindDirMute_SelectionChanged (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
            switch (comboBoxWindDirMute.SelectedIndex)
                {
                case 0: // wind speed greater than 0.0 meters/sec
                    break;

                case 1: // wind speed greater than 0.5 meters/sec
                    break;

                case 2: // wind speed greater than 1.0 meters/sec
                    break;

                case 3: // wind speed greater than 1.5 meters/sec
                    break;
                }
            }
        //==========================================================================================================================
        private void buttonClearGraph_Click (object sender, System.Windows.RoutedEventArgs e)
            {
            // Resets every rolling series on all three charts and refills each with MaxPlotLength
            // zeros, restoring the equal lengths the update methods rely on when they trim by
            // checking one series.
            WindSpeedChart.Series[0].Points.Clear ();
            WindSpeedChart.Series[1].Points.Clear ();
            WindVectorChart.Series[0].Points.Clear ();
            WindVectorChart.Series[1].Points.Clear ();
            WindVectorChart.Series[2].Points.Clear ();
            WindGraph.Series[0].Points.Clear ();
            WindGraph.Series[1].Points.Clear ();
            WindGraph.Series[2].Points.Clear ();
            WindGraph.Series[3].Points.Clear ();
            WindGraph.Series[4].Points.Clear ();
            WindGraph.Series[5].Points.Clear ();

            for (int i = 0; i < MaxPlotLength; i++)
                {
                WindSpeedChart.Series[0].Points.Add (new double[] { 0 });
                WindSpeedChart.Series[1].Points.Add (new double[] { 0 });
                WindVectorChart.Series[0].Points.Add (new double[] { 0 });
                WindVectorChart.Series[1].Points.Add (new double[] { 0 });
                WindVectorChart.Series[2].Points.Add (new double[] { 0 });
                WindGraph.Series[0].Points.Add (new double[] { 0 });
                WindGraph.Series[1].Points.Add (new double[] { 0 });
                WindGraph.Series[2].Points.Add (new double[] { 0 });
                WindGraph.Series[3].Points.Add (new double[] { 0 });
                WindGraph.Series[4].Points.Add (new double[] { 0 });
                WindGraph.Series[5].Points.Add (new double[] { 0 });
                }
            }
        //==========================================================================================================================
        private void UpdateWindSpeedDirectionGraphDials (object State)
            {
            // Speed chart points are added only when S or S2D is present; both series then receive
            // a point, the absent one hidden, so they stay the same length and are trimmed
            // together.
            WindSpeedChart.Series.SuspendUpdates ();
            // add the new values
            if (SonicData.S.Present || SonicData.S2D.Present)
                {
                WindSpeedChart.Series[0].Enabled = SonicData.S.Present;
                WindSpeedChart.Series[1].Enabled = SonicData.S2D.Present;

                // S and S2D pass through ChartLimitErrorMarker, as on the speed graph.
                WindSpeedChart.Series[0].Points.Add (new double[] { ChartLimitErrorMarker (SonicData.S.Value) });
                WindSpeedChart.Series[1].Points.Add (new double[] { ChartLimitErrorMarker (SonicData.S2D.Value) });
                // Same rolling-window trim as the speed graph, judged on series 0 alone.
                if (WindSpeedChart.Series[0].Points.Count > MaxPlotLength)
                    {
                    WindSpeedChart.Series[0].Points.RemoveAt (0);
                    WindSpeedChart.Series[1].Points.RemoveAt (0);
                    }
                }

            WindSpeedChart.ChartAreas[0].RecalculateAxesScale ();

            WindSpeedChart.Series.ResumeUpdates ();

            if (SonicData.DTheta.Present)
                {
                // Direction dials move only when S.Value is at or above the threshold from
                // GetWindSpeedMuteValue; below it they keep their last reading. S.Value is
                // compared whether or not S is present.
                if (SonicData.S.Value >= GetWindSpeedMuteValue ())
                    {
                    WindDirectionGauge.CurrentValue = SonicData.DTheta.Value;
                    }
                }
            if (SonicData.DPhi.Present)
                {
                if (SonicData.S.Value >= GetWindSpeedMuteValue ())
                    {
                    VertWindDirectionGauge.CurrentValue = SonicData.DPhi.Value;
                    }
                }
            if (SonicData.T.Present)
                {
                // Temperature and humidity gauges follow their readings with no threshold.
                SonicTemperatureGauge.CurrentValue = SonicData.T.Value;
                }
            if (SonicData.Humidity.Present)
                {
                HumidityGauge.CurrentValue = SonicData.Humidity.Value;
                }
            }

        /// <summary>
        /// Mirroring handler for the dial tab's error-limit box, with the same load-time null
        /// checks.
        /// </summary>
        private void comboBoxErrorLimit_SelectionChanged (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
            if (comboBoxWSGErrorLimit != null)
                {
                comboBoxWSGErrorLimit.SelectedIndex = comboBoxErrorLimit.SelectedIndex;
                }
            if (comboBoxVectorErrorLimit != null)
                {
                comboBoxVectorErrorLimit.SelectedIndex = comboBoxErrorLimit.SelectedIndex;
                }
            }

        //==========================================================================================================================
        private void textBoxHighTemp_PreviewTextInput (object sender, System.Windows.Input.TextCompositionEventArgs e)
            {
            // Marks the event handled when InvalidFloat reports the typed text as invalid, which
            // keeps that text out of the box.
            e.Handled = InvalidFloat (e.Text);
            }

        //==========================================================================================================================
        private void textBoxHighTemp_TextChanged (object sender, System.Windows.Controls.TextChangedEventArgs e)
            {
            double Temp;
            // A failed TryParse leaves Temp at 0, so an empty box or a partial entry such as "-"
            // sets the gauge maximum to 0 until valid text is typed.
            double.TryParse (textBoxDialHighTemp.Text, out Temp);
            SonicTemperatureGauge.MaxValue = Temp;
            }
        //==========================================================================================================================
        private void textBoxLowTemp_TextChanged (object sender, System.Windows.Controls.TextChangedEventArgs e)
            {
            double Temp;
            // As for the high limit: unparsable text sets the gauge minimum to 0.
            double.TryParse (textBoxDialLowTemp.Text, out Temp);
            SonicTemperatureGauge.MinValue = Temp;
            }
        //==========================================================================================================================
        private void textBoxLowTemp_PreviewTextInput (object sender, System.Windows.Input.TextCompositionEventArgs e)
            {
            e.Handled = InvalidFloat (e.Text);
            }

        #endregion

        #region Signals Tab
        //==========================================================================================================================
        private void InitializeFilteredSignalsTab ()
            {
            // initialize the data buffer with some values
            for (int i = 0; i < NumberOfSonicChannels; i++)
                {
                // One array of SonicProcessedDataSize samples per channel, for both filtered and
                // envelope data; they must exist before ProcessSonicFilteredData writes into them.
                SonicFilteredData[i] = new double[SonicProcessedDataSize];
                SonicEnvelopeData[i] = new double[SonicProcessedDataSize];
                }
            // Copy and save stay disabled until a download has filled the arrays.
            buttonSignalCopy.IsEnabled = false;
            buttonSignalSave.IsEnabled = false;
            }
        //==========================================================================================================================
        public void PlotSonicFilteredData ()
            {
            // Every scaler is 1.0, so plotted values equal the stored samples; each envelope
            // series uses the same scaler as its channel's filtered series.
            double[] Scalers = new double[8] { 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0 };
            // SuspendLayout and ResumeLayout bracket clearing and re-adding all points.
            FilteredSignalChart.SuspendLayout ();
            // Points are cleared first so each download replaces the plot instead of appending to
            // it.
            ClearFilteredSonicData ();
            for (int k = 0; k < SonicProcessedDataSize; k++)
                {
                // Series 0 to 7 take filtered channels 0 to 7 and series 8 to 15 the envelopes of
                // channels 0 to 7; the indexing needs at least eight channel arrays.
                FilteredSignalChart.Series[0].Points.Add (new double[] { SonicFilteredData[0][k] * Scalers[0] });
                FilteredSignalChart.Series[1].Points.Add (new double[] { SonicFilteredData[1][k] * Scalers[1] });
                FilteredSignalChart.Series[2].Points.Add (new double[] { SonicFilteredData[2][k] * Scalers[2] });
                FilteredSignalChart.Series[3].Points.Add (new double[] { SonicFilteredData[3][k] * Scalers[3] });
                FilteredSignalChart.Series[4].Points.Add (new double[] { SonicFilteredData[4][k] * Scalers[4] });
                FilteredSignalChart.Series[5].Points.Add (new double[] { SonicFilteredData[5][k] * Scalers[5] });
                FilteredSignalChart.Series[6].Points.Add (new double[] { SonicFilteredData[6][k] * Scalers[6] });
                FilteredSignalChart.Series[7].Points.Add (new double[] { SonicFilteredData[7][k] * Scalers[7] });
                FilteredSignalChart.Series[8].Points.Add (new double[] { SonicEnvelopeData[0][k] * Scalers[0] });
                FilteredSignalChart.Series[9].Points.Add (new double[] { SonicEnvelopeData[1][k] * Scalers[1] });
                FilteredSignalChart.Series[10].Points.Add (new double[] { SonicEnvelopeData[2][k] * Scalers[2] });
                FilteredSignalChart.Series[11].Points.Add (new double[] { SonicEnvelopeData[3][k] * Scalers[3] });
                FilteredSignalChart.Series[12].Points.Add (new double[] { SonicEnvelopeData[4][k] * Scalers[4] });
                FilteredSignalChart.Series[13].Points.Add (new double[] { SonicEnvelopeData[5][k] * Scalers[5] });
                FilteredSignalChart.Series[14].Points.Add (new double[] { SonicEnvelopeData[6][k] * Scalers[6] });
                FilteredSignalChart.Series[15].Points.Add (new double[] { SonicEnvelopeData[7][k] * Scalers[7] });
                }
            FilteredSignalChart.ChartAreas[0].RecalculateAxesScale ();
            FilteredSignalChart.ResumeLayout ();
            }
        //==========================================================================================================================
        public void ClearFilteredSonicData ()
            {
            // Sixteen series, eight filtered plus eight envelope, matching the layout
            // PlotSonicFilteredData builds.
            for (int i = 0; i < 16; i++)
                {
                FilteredSignalChart.Series[i].Points.Clear ();
                }
            }
        //==========================================================================================================================
        // Reads the "sample v0 ... v7" lines of a {rxdata} answer into Data
        private void ProcessSonicFilteredData (string Buffer, Double[][] Data)
            {
            // Everything up to and including the first '{' is dropped, so text before the reply is
            // ignored; with no brace the whole buffer is parsed.
            int idx = Buffer.IndexOf ('{');
            if (idx >= 0)
                Buffer = Buffer.Remove (0, idx + 1);

            // Lines are split on CR LF, and only lines with exactly nine space-separated tokens
            // count as samples: the sample index, then eight channel values. Example: "3 10 -4 7 0
            // 2 1 5 9" stores 10 in Data[0][3] and 9 in Data[7][3]. Other lines, such as a closing
            // brace, are skipped.
            foreach (string item in Buffer.Split (new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                string[] datatokens = item.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (datatokens.Length == 9)
                    {
                    // The sample number is used as the array index, so it must lie from 0 to
                    // SonicProcessedDataSize - 1 or the write throws; indices absent from the
                    // reply keep their earlier values. Values are parsed with the current culture.
                    int samplenumber = Convert.ToInt32 (datatokens[0]);
                    for (int i = 0; i < NumberOfSonicChannels; i++)
                        {
                        Data[i][samplenumber] = Convert.ToDouble (datatokens[i + 1]);
                        }
                    }
                }
            }
        //==========================================================================================================================
        private void buttonSignalDownload_Click (object sender, System.Windows.RoutedEventArgs e)
            {
            // Two requests run one after the other: rxdata 1 fills the filtered arrays and rxdata
            // 2 the envelope arrays, then both are plotted together.
            ProcessSonicFilteredData (SendEscalatedCommand ("{rxdata 1}", 10000, 10000), SonicFilteredData);
            ProcessSonicFilteredData (SendEscalatedCommand ("{rxdata 2}", 10000, 10000), SonicEnvelopeData);
            PlotSonicFilteredData ();

            // Copy and save become available only after a download.
            buttonSignalCopy.IsEnabled = true;
            buttonSignalSave.IsEnabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal0_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            // Signal check box k toggles series k; hidden series keep their points.
            FilteredSignalChart.Series[0].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal0_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[0].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal1_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[1].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal1_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[1].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal2_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[2].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal2_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[2].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal3_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[3].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal3_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[3].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal4_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[4].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal4_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[4].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal5_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[5].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal5_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[5].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal6_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[6].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal6_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[6].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxSignal7_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[7].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxSignal7_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[7].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope0_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            // The envelope of channel 0 is series 8, eight above its filtered series; envelopes 1
            // to 7 follow as series 9 to 15.
            FilteredSignalChart.Series[8].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope0_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[8].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope1_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[9].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope1_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[9].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope2_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[10].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope2_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[10].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope3_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[11].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope3_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[11].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope4_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[12].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope4_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[12].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope5_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[13].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope5_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[13].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope6_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[14].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope6_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[14].Enabled = false;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope7_Checked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[15].Enabled = true;
            }
        //==========================================================================================================================
        private void checkBoxEnvelope7_Unchecked (object sender, System.Windows.RoutedEventArgs e)
            {
            FilteredSignalChart.Series[15].Enabled = false;
            }
        //==========================================================================================================================
        // One line a sample: sample number, the 8 filtered signals, the 8 envelopes
        private string CreateFilteredDataString ()
            {
            // With eight channels each line has 17 tab-separated columns: the sample index, eight
            // filtered values, then eight envelope values, ending in a bare newline. Numbers use
            // the current culture's default formatting.
            System.Text.StringBuilder buffer = new System.Text.StringBuilder ();
            for (int i = 0; i < SonicProcessedDataSize; i++)
                {
                buffer.Append (i);
                for (int j = 0; j < NumberOfSonicChannels; j++)
                    {
                    buffer.Append ("\t").Append (SonicFilteredData[j][i]);
                    }
                for (int j = 0; j < NumberOfSonicChannels; j++)
                    {
                    buffer.Append ("\t").Append (SonicEnvelopeData[j][i]);
                    }
                buffer.Append ("\n");
                }
            return buffer.ToString ();
            }
        //==========================================================================================================================
        private void buttonSignalCopy_Click (object sender, System.Windows.RoutedEventArgs e)
            {
            // Puts the same text that Save writes onto the clipboard.
            Clipboard.SetDataObject (CreateFilteredDataString ());
            }
        //==========================================================================================================================
        private void buttonSignalSave_Click (object sender, System.Windows.RoutedEventArgs e)
            {
            // Only .txt is offered; AddExtension appends it when the user types a name without
            // one, and OverwritePrompt asks before an existing file is replaced.
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog ();
            saveFileDialog.Filter = "Text Files|*.txt";
            saveFileDialog.Title = "Save Filtered Signal Data To File";
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.AddExtension = true;
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as cancel; the file is written whole only after the user confirms.
            if (saveFileDialog.ShowDialog () == true)
                {
                System.IO.File.WriteAllText (saveFileDialog.FileName, CreateFilteredDataString ());
                }
            }
        #endregion
        }
    }
