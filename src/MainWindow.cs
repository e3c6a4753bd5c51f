using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.IO.Ports;
using System.Windows.Threading;
using Rebex.TerminalEmulation;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms.DataVisualization.Charting;

namespace Trisonica
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public System.ComponentModel.BackgroundWorker TriSonicaCalibrateBackgroundWorker = null;
        public System.ComponentModel.BackgroundWorker TriSonicaFileUpdateBackgroundWorker = null;

        public bool TransferError = false;

        private SerialPortChannel _serialPort = null;

        private bool FirstEOLFound = false;

        private Double[][] SonicFilteredData = new Double[NumberOfSonicChannels][];
        private Double[][] SonicEnvelopeData = new Double[NumberOfSonicChannels][];

        private CalibrationProtocolLock_Enum CalibrationProtocolLock = CalibrationProtocolLock_Enum.Unlocked;

        public int CommandProcessingComplete = 0;

        private int[][] SonicRawData = new int[NumberOfSonicChannels][];

        private bool LoggingActive = false;

        bool TempRHSensorPresent = false;
        bool PressureSensorPresent = false;
        bool LevelSensorPresent = false;
        bool CompassSensorPresent = false;

        bool SettingCommandActive = false;

        private Double TriSonicaVersion = 0.0;

        private OperatingModeEnum OperatingMode = OperatingModeEnum.User;

        public MainWindow()
        {
            // This must run first, because the named controls used below are null until it creates
            // them.
            InitializeComponent();

            // Get a UI thread synchronization for callbacks to update the UI
            uiContext = SynchronizationContext.Current;

            // Default to end user display control
            String[] CommandArgs = Environment.GetCommandLineArgs();
            // A mode is chosen only when exactly one argument follows the program path in element
            // 0; with none or several, the mode stays at its User default.
            if (CommandArgs.Length == 2)
            {
                // The match is exact and case-sensitive, so "-F" or any other text gives User
                // mode.
                switch (CommandArgs[1])
                {
                    case "-f":
                        OperatingMode = OperatingModeEnum.Factory;
                        break;
                    case "-e":
                        OperatingMode = OperatingModeEnum.Engineering;
                        break;
                    default:
                        OperatingMode = OperatingModeEnum.User;
                        break;
                }
            }

            // Signal tabs are only shown in engineering mode
            if (OperatingMode != OperatingModeEnum.Engineering)
            {
                // Collapsed frees the tab's layout space, while the progress controls below use
                // Hidden, which keeps theirs. Factory mode hides these tabs as well, since only
                // Engineering is excluded.
                RawSignalsTabItem.Visibility = Visibility.Collapsed;
                FilteredSignalsTabItem.Visibility = Visibility.Collapsed;
            }

            // Factory tab is not shown in user mode
            if (OperatingMode == OperatingModeEnum.User)
            {
                FactoryCommandsTabItem.Visibility = Visibility.Collapsed;
            }

            // Initial visibility conditions
            // Transfer state is not visible
            labelProgressTitle.Visibility = Visibility.Hidden;
            labelProgressState.Visibility = Visibility.Hidden;
            progressBarConfig.Visibility = Visibility.Hidden;

            // progressbar and status label for Calibration activity are hidden and disabled
            progressBarCalibrate.IsEnabled = false;
            progressBarCalibrate.Visibility = Visibility.Hidden;
            labelProgressCalibrate.Visibility = Visibility.Hidden;

            // Setup Tab GUI controls and help text
            InitializeSetupTab();

            // Termnal Tab GUI controls and helptext
            InitializeTermnalTab();

            // Factory Tab GUI controls and help text
            InitializeFactoryTab();

            // Raw Signals Tab GUI controls
            InitializeRawSignalsTab();

            // Filtered Signals Tab GUI controls
            InitializeFilteredSignalsTab();

            // Speed and Direction Dial Tab GUI controls
            InitializeSpeedDirectionDialTab();

            // Speed and Direction Graph Tab GUI controls
            InitializeSpeedDirectionGraphTab();

            // Wind Vectors Tab GUI controls
            InitializeWindVectorsTab();

            // Initialize serial port
            InitializeSerialPort();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// This is true only when some character is outside digits, '.' and '-'. Count and position
        /// are not checked, so "-1.5" and "1-2" both give false, and so does an empty string.
        /// </summary>
        private Boolean InvalidFloat(String Text)
        {
            Regex regex = new Regex("[^0-9.-]+");
            return regex.IsMatch(Text);
        }

        /// <summary>
        /// This is the same character-only rule without '.', so "3.5" is flagged but "-" and an
        /// empty string are not.
        /// </summary>
        private Boolean InvalidInteger(String Text)
        {
            Regex regex = new Regex("[^0-9-]+");
            return regex.IsMatch(Text);
        }

        /// <summary>
        /// Any character other than a digit is flagged, including a leading minus, so "-4" gives
        /// true and "" gives false.
        /// </summary>
        private Boolean InvalidUInteger(String Text)
        {
            Regex regex = new Regex("[^0-9]");
            return regex.IsMatch(Text);
        }

        private void TriSonica_Loaded(object sender, RoutedEventArgs e)
        {
            // This must be placed in Loaded to ensure display parameters are established
            InstallTerminalWindow();
        }
    }
}
