using CircularGauge;
using System.IO;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using Charting = System.Windows.Forms.DataVisualization.Charting;

namespace Trisonica
{
    /// <summary>
    /// Layout and named controls of the main window
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Named controls

        internal MainWindow TriSonica;
        internal TabControl TriSonicaTabControl;

        // Settings tab
        internal TabItem SettingsTabItem;
        internal GroupBox groupBoxSettingsCalibrate;
        internal Label labelSettingsCalTemp, labelSettingsCalRH;
        internal TextBox textBoxSettingsCalTemp, textBoxSettingsCalRH;
        internal Button buttonSettingsCalibrate;
        internal ProgressBar progressBarCalibrate;
        internal Label labelProgressCalibrate;

        internal GroupBox Port_groupBox;
        internal ComboBox Port_comboBox, Baud_comboBox, Parity_comboBox;
        internal Button SettingsButton, ButtonLogData;
        internal Label labelSettingsFWVersionText, labelSettingsFWVersion, labelSettingsSNText, labelSettingsSN;

        internal GroupBox Update_groupBox;
        internal Label labelUpdateFile;
        internal TextBox textBoxUpdateFile;
        internal Button buttonBrowseUpdateFileName, UpdateButton;
        internal ProgressBar progressBarProgramUpdate;
        internal Label labelProgressUpdateFile;

        internal GroupBox groupBoxDisplay;
        internal Label labelKalman;
        internal Button buttonNVWrite, buttonTagAll, buttonUntagAll, buttonShowAll, buttonHideAll, buttonShowDefault;
        internal Label labelParamEnabled, labelTagEnabled, labelParamEnabled2, labelTagEnabled2;
        internal CheckBox checkBoxWindSpeed, checkBoxWindSpeed2D, checkBoxWindDirectionTheta, checkBoxWindDirectionPhi;
        internal CheckBox checkBoxUAxis, checkBoxVAxis, checkBoxWAxis;
        internal CheckBox checkBoxSonicTemp, checkBoxSpeedofSound, checkBoxRHTempSensor, checkBoxRHSensor;
        internal CheckBox checkBoxHumidity, checkBoxDewPoint, checkBoxPressureTemp, checkBoxPressureSensor, checkBoxAirDensity;
        internal CheckBox checkBoxLevelX, checkBoxLevelY, checkBoxLevelZ, checkBoxPitch, checkBoxRoll;
        internal CheckBox checkBoxMagneticT, checkBoxMagneticX, checkBoxMagneticY, checkBoxMagneticZ;
        internal CheckBox checkBoxHeading, checkBoxTrueHeading;
        internal CheckBox checkBoxSpeedofSoundPathA, checkBoxSpeedofSoundPathB, checkBoxSpeedofSoundPathC, checkBoxSpeedofSoundPathD;
        internal CheckBox checkBoxAirSpeedPathA, checkBoxAirSpeedPathB, checkBoxAirSpeedPathC, checkBoxAirSpeedPathD;
        internal CheckBox checkBoxPath0Counts, checkBoxPath1Counts, checkBoxPath2Counts, checkBoxPath3Counts;
        internal CheckBox checkBoxPath4Counts, checkBoxPath5Counts, checkBoxPath6Counts, checkBoxPath7Counts;
        internal CheckBox checkBoxPath0Move, checkBoxPath1Move, checkBoxPath2Move, checkBoxPath3Move;
        internal CheckBox checkBoxPath4Move, checkBoxPath5Move, checkBoxPath6Move, checkBoxPath7Move;
        internal CheckBox checkBoxStatus, checkBoxKalman;
        internal CheckBox checkBoxTaggedWindSpeed, checkBoxTaggedWindSpeed2D, checkBoxTaggedWindDirectionTheta, checkBoxTaggedWindDirectionPhi;
        internal CheckBox checkBoxTaggedUAxis, checkBoxTaggedVAxis, checkBoxTaggedWAxis;
        internal CheckBox checkBoxTaggedSonicTemp, checkBoxTaggedSpeedofSound, checkBoxTaggedRHTempSensor, checkBoxTaggedRHSensor;
        internal CheckBox checkBoxTaggedHumidity, checkBoxTaggedDewPoint, checkBoxTaggedPressureTemp, checkBoxTaggedPressureSensor, checkBoxTaggedAirDensity;
        internal CheckBox checkBoxTaggedLevelX, checkBoxTaggedLevelY, checkBoxTaggedLevelZ, checkBoxTaggedPitch, checkBoxTaggedRoll;
        internal CheckBox checkBoxTaggedMagneticT, checkBoxTaggedMagneticX, checkBoxTaggedMagneticY, checkBoxTaggedMagneticZ;
        internal CheckBox checkBoxTaggedHeading, checkBoxTaggedTrueHeading;
        internal CheckBox checkBoxTaggedSpeedofSoundPathA, checkBoxTaggedSpeedofSoundPathB, checkBoxTaggedSpeedofSoundPathC, checkBoxTaggedSpeedofSoundPathD;
        internal CheckBox checkBoxTaggedAirSpeedPathA, checkBoxTaggedAirSpeedPathB, checkBoxTaggedAirSpeedPathC, checkBoxTaggedAirSpeedPathD;
        internal CheckBox checkBoxTaggedPath0Counts, checkBoxTaggedPath1Counts, checkBoxTaggedPath2Counts, checkBoxTaggedPath3Counts;
        internal CheckBox checkBoxTaggedPath4Counts, checkBoxTaggedPath5Counts, checkBoxTaggedPath6Counts, checkBoxTaggedPath7Counts;
        internal CheckBox checkBoxTaggedPath0Move, checkBoxTaggedPath1Move, checkBoxTaggedPath2Move, checkBoxTaggedPath3Move;
        internal CheckBox checkBoxTaggedPath4Move, checkBoxTaggedPath5Move, checkBoxTaggedPath6Move, checkBoxTaggedPath7Move;
        internal CheckBox checkBoxTaggedStatus;

        internal GroupBox groupBoxDistance;
        internal Label labelDistance0, labelDistance1, labelDistance2, labelDistance3;
        internal TextBox textBoxDistance0, textBoxDistance1, textBoxDistance2, textBoxDistance3;

        internal GroupBox groupBoxOffset;
        internal Label labelOffset0, labelOffset1, labelOffset2, labelOffset3;
        internal TextBox textBoxOffset0, textBoxOffset1, textBoxOffset2, textBoxOffset3;

        internal GroupBox groupBoxSettingsOutputRate;
        internal Label labelSettingsOutputRate;
        internal TextBox textBoxSettingsOutputRate;
        internal Button buttonSettingsOutputRate;

        // Terminal tab
        internal TabItem TerminalTabItem;
        internal Grid RebexTerminalControl;

        // Wind speed tab
        internal TabItem WindSpeedTabItem;
        internal WindowsFormsHost WindSpeedFormHost;
        internal Charting.Chart WindSpeedChart;
        internal CircularGaugeControl WindDirectionGauge, VertWindDirectionGauge, SonicTemperatureGauge, HumidityGauge;
        internal ComboBox comboBoxErrorLimit;
        internal Label labelErrorIndiatorLimit;
        internal ComboBox comboBoxWindDirMute;
        internal Label labelWindDirMute;
        internal Button buttonClearGraph;
        internal Label WindDirectionGaugeLabel, VerticalWindDirectionGaugeLabel, TemperatureGaugeLabel, HumidityGaugeLabel;
        internal Label labelHighTemp, labelLowTemp;
        internal TextBox textBoxDialHighTemp, textBoxDialLowTemp;

        // Wind speed graph tab
        internal TabItem WindSpeedGraphTabItem;
        internal WindowsFormsHost WindGraphFormHost;
        internal Charting.Chart WindGraph;
        internal ComboBox comboBoxWSGErrorLimit;
        internal Label labelWSGErrorIndiatorLimit;
        internal Button buttonWSGClearGraph;

        // Wind vectors tab
        internal TabItem WindVectorsTabItem;
        internal WindowsFormsHost WindVectorFormHost;
        internal Charting.Chart WindVectorChart;
        internal ComboBox comboBoxVectorErrorLimit;
        internal Label labelVectorErrorIndicator;
        internal Button buttonVectorClearGraph;
        internal CheckBox checkBoxGraphU, checkBoxGraphV, checkBoxGraphW;

        // Raw signals tab
        internal TabItem RawSignalsTabItem;
        internal WindowsFormsHost RawSignalsFormHost;
        internal Charting.Chart RawSignalChart;
        internal Button buttonRawSignalDownload;
        internal CheckBox checkBoxRawSignal0, checkBoxRawSignal1, checkBoxRawSignal2, checkBoxRawSignal3;
        internal CheckBox checkBoxRawSignal4, checkBoxRawSignal5, checkBoxRawSignal6, checkBoxRawSignal7;
        internal Label labelRawSignals;
        internal Button buttonRawSignalCopy, buttonRawSignalSave;

        // Filtered signals tab
        internal TabItem FilteredSignalsTabItem;
        internal WindowsFormsHost FilteredSignalsFormHost;
        internal Charting.Chart FilteredSignalChart;
        internal Button buttonSignalDownload;
        internal CheckBox checkBoxSignal0, checkBoxSignal1, checkBoxSignal2, checkBoxSignal3;
        internal CheckBox checkBoxSignal4, checkBoxSignal5, checkBoxSignal6, checkBoxSignal7;
        internal Label labelSignals;
        internal CheckBox checkBoxEnvelope0, checkBoxEnvelope1, checkBoxEnvelope2, checkBoxEnvelope3;
        internal CheckBox checkBoxEnvelope4, checkBoxEnvelope5, checkBoxEnvelope6, checkBoxEnvelope7;
        internal Label labelEnvelopes;
        internal Button buttonSignalCopy, buttonSignalSave;

        // Factory commands tab
        internal TabItem FactoryCommandsTabItem;
        internal GroupBox groupBoxCalibrate;
        internal Label labelCalTemp, labelCalRH;
        internal TextBox textBoxCalTemp, textBoxCalRH;
        internal Button buttonCalibrate, buttonEdgeCal;
        internal GroupBox groupBoxGain;
        internal Label labelGain0, labelGain1, labelGain2, labelGain3, labelGain4, labelGain5, labelGain6, labelGain7;
        internal TextBox textBoxGain0, textBoxGain1, textBoxGain2, textBoxGain3, textBoxGain4, textBoxGain5, textBoxGain6, textBoxGain7;
        internal Button buttonUserMode, buttonFactoryMode, buttonEngMode, buttonNVClear, buttonExit;
        internal Button buttonConfigMini, buttonConfigMiniWS, buttonConfigTriSonica;
        internal GroupBox groupBox;
        internal TextBox textBoxSampleRate;
        internal Label labelSampleRate, labelSampleRateHz;
        internal TextBox textBoxAverageSize;
        internal Label labelAverageSize;
        internal TextBox textBoxDataOutputRate;
        internal Label labelDataOutputRate, labelDataOutputRateHz;
        internal Button buttonUpdateSampleRateAverageSize;
        internal GroupBox groupBoxFWSN;
        internal Button buttonFWSNLoad;
        internal Label labelFWVersionText, labelFWVersion, labelSerialNumber;
        internal TextBox textBoxSerialNumber;
        internal Button buttonWriteSN;
        internal Label labelMovementBox;
        internal ComboBox comboBoxMoveValue;
        internal ProgressBar progressBarConfig;
        internal Label labelProgressTitle, labelProgressState;
        internal GroupBox ProtocolLockGroup;
        internal RadioButton UnlockRB, EIA_232RB, EIA_422RB, EIA_485RB;

        #endregion

        #region Layout

        /// <summary>
        /// Builds the window content: a tab control holding every page of the application.
        /// </summary>
        public void InitializeComponent()
        {
            TriSonica = this;
            TriSonica.Loaded += TriSonica_Loaded;

            Grid layoutRoot = new Grid();
            layoutRoot.SizeChanged += Grid_SizeChanged;
            Content = layoutRoot;

            TriSonicaTabControl = new TabControl();
            layoutRoot.Children.Add(TriSonicaTabControl);

            BuildSettingsTab();
            BuildTerminalTab();
            BuildWindSpeedTab();
            BuildWindSpeedGraphTab();
            BuildWindVectorsTab();
            BuildRawSignalsTab();
            BuildFilteredSignalsTab();
            BuildFactoryCommandsTab();
        }

        private void BuildSettingsTab()
        {
            SettingsTabItem = new TabItem();
            Grid page = AddTab(SettingsTabItem);

            // Calibration
            groupBoxSettingsCalibrate = new GroupBox();
            labelSettingsCalTemp = new Label();
            labelSettingsCalRH = new Label();
            textBoxSettingsCalTemp = CreateTextBox(textBoxSettingsCalTemp_TextChanged, textBoxSettingsCalTemp_PreviewTextInput);
            textBoxSettingsCalRH = CreateTextBox(textBoxSettingsCalRH_TextChanged, textBoxSettingsCalRH_PreviewTextInput);
            buttonSettingsCalibrate = CreateButton(buttonCalibrate_Click);
            progressBarCalibrate = new ProgressBar();
            labelProgressCalibrate = new Label();
            AddGroup(page, groupBoxSettingsCalibrate,
                labelSettingsCalTemp, labelSettingsCalRH, textBoxSettingsCalTemp, textBoxSettingsCalRH,
                buttonSettingsCalibrate, progressBarCalibrate, labelProgressCalibrate);

            // Serial port
            Port_groupBox = new GroupBox();
            Port_comboBox = new ComboBox();
            Port_comboBox.PreviewMouseDown += Port_comboBox_PreviewMouseDown;
            Port_comboBox.SelectionChanged += Port_comboBox_SelectionChanged;
            Baud_comboBox = new ComboBox();
            Parity_comboBox = new ComboBox();
            SettingsButton = CreateButton(SettingsButton_Click);
            ButtonLogData = CreateButton(ButtonLogData_Click);
            labelSettingsFWVersionText = new Label();
            labelSettingsFWVersion = new Label();
            labelSettingsSNText = new Label();
            labelSettingsSN = new Label();
            AddGroup(page, Port_groupBox,
                Port_comboBox, Baud_comboBox, Parity_comboBox, SettingsButton, ButtonLogData,
                labelSettingsFWVersionText, labelSettingsFWVersion, labelSettingsSNText, labelSettingsSN);

            // Firmware update
            Update_groupBox = new GroupBox();
            labelUpdateFile = new Label();
            textBoxUpdateFile = new TextBox();
            buttonBrowseUpdateFileName = CreateButton(buttonBrowseUpdateFileName_Click);
            UpdateButton = CreateButton(UpdateButton_Click);
            progressBarProgramUpdate = new ProgressBar();
            labelProgressUpdateFile = new Label();
            AddGroup(page, Update_groupBox,
                labelUpdateFile, textBoxUpdateFile, buttonBrowseUpdateFileName, UpdateButton,
                progressBarProgramUpdate, labelProgressUpdateFile);

            BuildDisplayGroup(page);

            // Path distances
            groupBoxDistance = new GroupBox();
            labelDistance0 = new Label();
            labelDistance1 = new Label();
            labelDistance2 = new Label();
            labelDistance3 = new Label();
            textBoxDistance0 = new TextBox();
            textBoxDistance1 = new TextBox();
            textBoxDistance2 = new TextBox();
            textBoxDistance3 = new TextBox();
            AddGroup(page, groupBoxDistance,
                labelDistance0, labelDistance1, labelDistance2, labelDistance3,
                textBoxDistance0, textBoxDistance1, textBoxDistance2, textBoxDistance3);

            // Path offsets
            groupBoxOffset = new GroupBox();
            labelOffset0 = new Label();
            labelOffset1 = new Label();
            labelOffset2 = new Label();
            labelOffset3 = new Label();
            textBoxOffset0 = new TextBox();
            textBoxOffset1 = new TextBox();
            textBoxOffset2 = new TextBox();
            textBoxOffset3 = new TextBox();
            AddGroup(page, groupBoxOffset,
                labelOffset0, labelOffset1, labelOffset2, labelOffset3,
                textBoxOffset0, textBoxOffset1, textBoxOffset2, textBoxOffset3);

            // Output rate
            groupBoxSettingsOutputRate = new GroupBox();
            labelSettingsOutputRate = new Label();
            textBoxSettingsOutputRate = CreateTextBox(textBoxSettingsCalTemp_TextChanged, textBoxSettingsCalTemp_PreviewTextInput);
            buttonSettingsOutputRate = CreateButton(buttonSettingsOutputRate_Click);
            AddGroup(page, groupBoxSettingsOutputRate,
                labelSettingsOutputRate, textBoxSettingsOutputRate, buttonSettingsOutputRate);
        }

        private void BuildDisplayGroup(Panel page)
        {
            groupBoxDisplay = new GroupBox();
            labelKalman = new Label();
            buttonNVWrite = CreateButton(buttonNVWrite_Click);
            buttonTagAll = CreateButton(buttonTagAll_Click);
            buttonUntagAll = CreateButton(buttonUntagAll_Click);
            buttonShowAll = CreateButton(buttonShowAll_Click);
            buttonHideAll = CreateButton(buttonHideAll_Click);
            buttonShowDefault = CreateButton(buttonShowDefault_Click);
            labelParamEnabled = new Label();
            labelTagEnabled = new Label();
            labelParamEnabled2 = new Label();
            labelTagEnabled2 = new Label();

            // Displayed parameters
            checkBoxWindSpeed = CreateCheckBox(checkBoxWindSpeed_Checked, checkBoxWindSpeed_Unchecked);
            checkBoxWindSpeed2D = CreateCheckBox(checkBoxWindSpeed2D_Checked, checkBoxWindSpeed2D_Unchecked);
            checkBoxWindDirectionTheta = CreateCheckBox(checkBoxWindDirectionTheta_Checked, checkBoxWindDirectionTheta_Unchecked);
            checkBoxWindDirectionPhi = CreateCheckBox(checkBoxWindDirectionPhi_Checked, checkBoxWindDirectionPhi_Unchecked);
            checkBoxUAxis = CreateCheckBox(checkBoxUAxis_Checked, checkBoxUAxis_Unchecked);
            checkBoxVAxis = CreateCheckBox(checkBoxVAxis_Checked, checkBoxVAxis_Unchecked);
            checkBoxWAxis = CreateCheckBox(checkBoxWAxis_Checked, checkBoxWAxis_Unchecked);
            checkBoxSonicTemp = CreateCheckBox(checkBoxSonicTemp_Checked, checkBoxSonicTemp_Unchecked);
            checkBoxSpeedofSound = CreateCheckBox(checkBoxSpeedofSound_Checked, checkBoxSpeedofSound_Unchecked);
            checkBoxRHTempSensor = CreateCheckBox(checkBoxRHTempSensor_Checked, checkBoxRHTempSensor_Unchecked);
            checkBoxRHSensor = CreateCheckBox(checkBoxRHSensor_Checked, checkBoxRHSensor_Unchecked);
            checkBoxHumidity = CreateCheckBox(checkBoxHumidity_Checked, checkBoxHumidity_Unchecked);
            checkBoxDewPoint = CreateCheckBox(checkBoxDewPoint_Checked, checkBoxDewPoint_Unchecked);
            checkBoxPressureTemp = CreateCheckBox(checkBoxPressureTemp_Checked, checkBoxPressureTemp_Unchecked);
            checkBoxPressureSensor = CreateCheckBox(checkBoxPressureSensor_Checked, checkBoxPressureSensor_Unchecked);
            checkBoxAirDensity = CreateCheckBox(checkBoxAirDensity_Checked, checkBoxAirDensity_Unchecked);
            checkBoxLevelX = CreateCheckBox(checkBoxLevelSensor_Checked, checkBoxLevelSensor_Unchecked);
            checkBoxLevelY = CreateCheckBox(checkBoxLevelSensor_Checked, checkBoxLevelSensor_Unchecked);
            checkBoxLevelZ = CreateCheckBox(checkBoxLevelSensor_Checked, checkBoxLevelSensor_Unchecked);
            checkBoxPitch = CreateCheckBox(checkBoxTiltSensor_Checked, checkBoxTiltSensor_Unchecked);
            checkBoxRoll = CreateCheckBox(checkBoxTiltSensor_Checked, checkBoxTiltSensor_Unchecked);
            checkBoxMagneticT = CreateCheckBox(checkBoxCompassTemp_Checked, checkBoxCompassTemp_Unchecked);
            checkBoxMagneticX = CreateCheckBox(checkBoxCompassSensor_Checked, checkBoxCompassSensor_Unchecked);
            checkBoxMagneticY = CreateCheckBox(checkBoxCompassSensor_Checked, checkBoxCompassSensor_Unchecked);
            checkBoxMagneticZ = CreateCheckBox(checkBoxCompassSensor_Checked, checkBoxCompassSensor_Unchecked);
            checkBoxHeading = CreateCheckBox(checkBoxCompassHeading_Checked, checkBoxCompassHeading_Unchecked);
            checkBoxTrueHeading = CreateCheckBox(checkBoxTrueHeading_Checked, checkBoxTrueHeading_Unchecked);
            checkBoxSpeedofSoundPathA = CreateCheckBox(checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxSpeedofSoundPathB = CreateCheckBox(checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxSpeedofSoundPathC = CreateCheckBox(checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxSpeedofSoundPathD = CreateCheckBox(checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxAirSpeedPathA = CreateCheckBox(checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxAirSpeedPathB = CreateCheckBox(checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxAirSpeedPathC = CreateCheckBox(checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxAirSpeedPathD = CreateCheckBox(checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxPath0Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath1Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath2Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath3Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath4Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath5Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath6Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath7Counts = CreateCheckBox(checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath0Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath1Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath2Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath3Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath4Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath5Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath6Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath7Move = CreateCheckBox(checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxStatus = new CheckBox();
            checkBoxKalman = new CheckBox();

            // Tagged parameters
            checkBoxTaggedWindSpeed = CreateCheckBox(checkBoxTaggedWindSpeed_Checked, checkBoxTaggedWindSpeed_Unchecked);
            checkBoxTaggedWindSpeed2D = CreateCheckBox(checkBoxTaggedWindSpeed2D_Checked, checkBoxTaggedWindSpeed2D_Unchecked);
            checkBoxTaggedWindDirectionTheta = CreateCheckBox(checkBoxTaggedWindDirectionTheta_Checked, checkBoxTaggedWindDirectionTheta_Unchecked);
            checkBoxTaggedWindDirectionPhi = CreateCheckBox(checkBoxTaggedWindDirectionPhi_Checked, checkBoxTaggedWindDirectionPhi_Unchecked);
            checkBoxTaggedUAxis = CreateCheckBox(checkBoxTaggedUAxis_Checked, checkBoxTaggedUAxis_Unchecked);
            checkBoxTaggedVAxis = CreateCheckBox(checkBoxTaggedVAxis_Checked, checkBoxTaggedVAxis_Unchecked);
            checkBoxTaggedWAxis = CreateCheckBox(checkBoxTaggedWAxis_Checked, checkBoxTaggedWAxis_Unchecked);
            checkBoxTaggedSonicTemp = CreateCheckBox(checkBoxTaggedSonicTemp_Checked, checkBoxTaggedSonicTemp_Unchecked);
            checkBoxTaggedSpeedofSound = CreateCheckBox(checkBoxTaggedSpeedofSound_Checked, checkBoxTaggedSpeedofSound_Unchecked);
            checkBoxTaggedRHTempSensor = CreateCheckBox(checkBoxTaggedRHTempSensor_Checked, checkBoxTaggedRHTempSensor_Unchecked);
            checkBoxTaggedRHSensor = CreateCheckBox(checkBoxTaggedRHSensor_Checked, checkBoxTaggedRHSensor_Unchecked);
            checkBoxTaggedHumidity = CreateCheckBox(checkBoxTaggedHumidity_Checked, checkBoxTaggedHumidity_Unchecked);
            checkBoxTaggedDewPoint = CreateCheckBox(checkBoxTaggedDewPoint_Checked, checkBoxTaggedDewPoint_Unchecked);
            checkBoxTaggedPressureTemp = CreateCheckBox(checkBoxTaggedPressureTemp_Checked, checkBoxTaggedPressureTemp_Unchecked);
            checkBoxTaggedPressureSensor = CreateCheckBox(checkBoxTaggedPressureSensor_Checked, checkBoxTaggedPressureSensor_Unchecked);
            checkBoxTaggedAirDensity = CreateCheckBox(checkBoxTaggedAirDensity_Checked, checkBoxTaggedAirDensity_Unchecked);
            checkBoxTaggedLevelX = CreateCheckBox(checkBoxTaggedLevelXSensor_Checked, checkBoxTaggedLevelXSensor_Unchecked);
            checkBoxTaggedLevelY = CreateCheckBox(checkBoxTaggedLevelYSensor_Checked, checkBoxTaggedLevelYSensor_Unchecked);
            checkBoxTaggedLevelZ = CreateCheckBox(checkBoxTaggedLevelZSensor_Checked, checkBoxTaggedLevelZSensor_Unchecked);
            checkBoxTaggedPitch = CreateCheckBox(checkBoxTaggedPitch_Checked, checkBoxTaggedPitch_Unchecked);
            checkBoxTaggedRoll = CreateCheckBox(checkBoxTaggedRoll_Checked, checkBoxTaggedRoll_Unchecked);
            checkBoxTaggedMagneticT = CreateCheckBox(checkBoxTaggedCompassTemp_Checked, checkBoxTaggedCompassTemp_Unchecked);
            checkBoxTaggedMagneticX = CreateCheckBox(checkBoxTaggedCompassSensorX_Checked, checkBoxTaggedCompassSensorX_Unchecked);
            checkBoxTaggedMagneticY = CreateCheckBox(checkBoxTaggedCompassSensorY_Checked, checkBoxTaggedCompassSensorY_Unchecked);
            checkBoxTaggedMagneticZ = CreateCheckBox(checkBoxTaggedCompassSensorZ_Checked, checkBoxTaggedCompassSensorZ_Unchecked);
            checkBoxTaggedHeading = CreateCheckBox(checkBoxTaggedCompassHeading_Checked, checkBoxTaggedCompassHeading_Unchecked);
            checkBoxTaggedTrueHeading = CreateCheckBox(checkBoxTaggedTrueHeading_Checked, checkBoxTaggedTrueHeading_Unchecked);
            checkBoxTaggedSpeedofSoundPathA = CreateCheckBox(checkBoxTaggedSpeedofSoundPathA_Checked, checkBoxTaggedSpeedofSoundPathA_Unchecked);
            checkBoxTaggedSpeedofSoundPathB = CreateCheckBox(checkBoxTaggedSpeedofSoundPathB_Checked, checkBoxTaggedSpeedofSoundPathB_Unchecked);
            checkBoxTaggedSpeedofSoundPathC = CreateCheckBox(checkBoxTaggedSpeedofSoundPathC_Checked, checkBoxTaggedSpeedofSoundPathC_Unchecked);
            checkBoxTaggedSpeedofSoundPathD = CreateCheckBox(checkBoxTaggedSpeedofSoundPathD_Checked, checkBoxTaggedSpeedofSoundPathD_Unchecked);
            checkBoxTaggedAirSpeedPathA = CreateCheckBox(checkBoxTaggedAirSpeedPathA_Checked, checkBoxTaggedAirSpeedPathA_Unchecked);
            checkBoxTaggedAirSpeedPathB = CreateCheckBox(checkBoxTaggedAirSpeedPathB_Checked, checkBoxTaggedAirSpeedPathB_Unchecked);
            checkBoxTaggedAirSpeedPathC = CreateCheckBox(checkBoxTaggedAirSpeedPathC_Checked, checkBoxTaggedAirSpeedPathC_Unchecked);
            checkBoxTaggedAirSpeedPathD = CreateCheckBox(checkBoxTaggedAirSpeedPathD_Checked, checkBoxTaggedAirSpeedPathD_Unchecked);
            checkBoxTaggedPath0Counts = CreateCheckBox(checkBoxTaggedPathCounts0_Checked, checkBoxTaggedPathCounts0_Unchecked);
            checkBoxTaggedPath1Counts = CreateCheckBox(checkBoxTaggedPathCounts1_Checked, checkBoxTaggedPathCounts1_Unchecked);
            checkBoxTaggedPath2Counts = CreateCheckBox(checkBoxTaggedPathCounts2_Checked, checkBoxTaggedPathCounts2_Unchecked);
            checkBoxTaggedPath3Counts = CreateCheckBox(checkBoxTaggedPathCounts3_Checked, checkBoxTaggedPathCounts3_Unchecked);
            checkBoxTaggedPath4Counts = CreateCheckBox(checkBoxTaggedPathCounts4_Checked, checkBoxTaggedPathCounts4_Unchecked);
            checkBoxTaggedPath5Counts = CreateCheckBox(checkBoxTaggedPathCounts5_Checked, checkBoxTaggedPathCounts5_Unchecked);
            checkBoxTaggedPath6Counts = CreateCheckBox(checkBoxTaggedPathCounts6_Checked, checkBoxTaggedPathCounts6_Unchecked);
            checkBoxTaggedPath7Counts = CreateCheckBox(checkBoxTaggedPathCounts7_Checked, checkBoxTaggedPathCounts7_Unchecked);
            checkBoxTaggedPath0Move = CreateCheckBox(checkBoxTaggedPathMove0_Checked, checkBoxTaggedPathMove0_Unchecked);
            checkBoxTaggedPath1Move = CreateCheckBox(checkBoxTaggedPathMove1_Checked, checkBoxTaggedPathMove1_Unchecked);
            checkBoxTaggedPath2Move = CreateCheckBox(checkBoxTaggedPathMove2_Checked, checkBoxTaggedPathMove2_Unchecked);
            checkBoxTaggedPath3Move = CreateCheckBox(checkBoxTaggedPathMove3_Checked, checkBoxTaggedPathMove3_Unchecked);
            checkBoxTaggedPath4Move = CreateCheckBox(checkBoxTaggedPathMove4_Checked, checkBoxTaggedPathMove4_Unchecked);
            checkBoxTaggedPath5Move = CreateCheckBox(checkBoxTaggedPathMove5_Checked, checkBoxTaggedPathMove5_Unchecked);
            checkBoxTaggedPath6Move = CreateCheckBox(checkBoxTaggedPathMove6_Checked, checkBoxTaggedPathMove6_Unchecked);
            checkBoxTaggedPath7Move = CreateCheckBox(checkBoxTaggedPathMove7_Checked, checkBoxTaggedPathMove7_Unchecked);
            checkBoxTaggedStatus = new CheckBox();

            AddGroup(page, groupBoxDisplay,
                labelKalman, buttonNVWrite, buttonTagAll, buttonUntagAll, buttonShowAll, buttonHideAll, buttonShowDefault,
                labelParamEnabled, labelTagEnabled, labelParamEnabled2, labelTagEnabled2,
                checkBoxWindSpeed, checkBoxWindSpeed2D, checkBoxWindDirectionTheta, checkBoxWindDirectionPhi,
                checkBoxUAxis, checkBoxVAxis, checkBoxWAxis,
                checkBoxSonicTemp, checkBoxSpeedofSound, checkBoxRHTempSensor, checkBoxRHSensor,
                checkBoxHumidity, checkBoxDewPoint, checkBoxPressureTemp, checkBoxPressureSensor, checkBoxAirDensity,
                checkBoxLevelX, checkBoxLevelY, checkBoxLevelZ, checkBoxPitch, checkBoxRoll,
                checkBoxMagneticT, checkBoxMagneticX, checkBoxMagneticY, checkBoxMagneticZ,
                checkBoxHeading, checkBoxTrueHeading,
                checkBoxSpeedofSoundPathA, checkBoxSpeedofSoundPathB, checkBoxSpeedofSoundPathC, checkBoxSpeedofSoundPathD,
                checkBoxAirSpeedPathA, checkBoxAirSpeedPathB, checkBoxAirSpeedPathC, checkBoxAirSpeedPathD,
                checkBoxPath0Counts, checkBoxPath1Counts, checkBoxPath2Counts, checkBoxPath3Counts,
                checkBoxPath4Counts, checkBoxPath5Counts, checkBoxPath6Counts, checkBoxPath7Counts,
                checkBoxPath0Move, checkBoxPath1Move, checkBoxPath2Move, checkBoxPath3Move,
                checkBoxPath4Move, checkBoxPath5Move, checkBoxPath6Move, checkBoxPath7Move,
                checkBoxStatus, checkBoxKalman,
                checkBoxTaggedWindSpeed, checkBoxTaggedWindSpeed2D, checkBoxTaggedWindDirectionTheta, checkBoxTaggedWindDirectionPhi,
                checkBoxTaggedUAxis, checkBoxTaggedVAxis, checkBoxTaggedWAxis,
                checkBoxTaggedSonicTemp, checkBoxTaggedSpeedofSound, checkBoxTaggedRHTempSensor, checkBoxTaggedRHSensor,
                checkBoxTaggedHumidity, checkBoxTaggedDewPoint, checkBoxTaggedPressureTemp, checkBoxTaggedPressureSensor, checkBoxTaggedAirDensity,
                checkBoxTaggedLevelX, checkBoxTaggedLevelY, checkBoxTaggedLevelZ, checkBoxTaggedPitch, checkBoxTaggedRoll,
                checkBoxTaggedMagneticT, checkBoxTaggedMagneticX, checkBoxTaggedMagneticY, checkBoxTaggedMagneticZ,
                checkBoxTaggedHeading, checkBoxTaggedTrueHeading,
                checkBoxTaggedSpeedofSoundPathA, checkBoxTaggedSpeedofSoundPathB, checkBoxTaggedSpeedofSoundPathC, checkBoxTaggedSpeedofSoundPathD,
                checkBoxTaggedAirSpeedPathA, checkBoxTaggedAirSpeedPathB, checkBoxTaggedAirSpeedPathC, checkBoxTaggedAirSpeedPathD,
                checkBoxTaggedPath0Counts, checkBoxTaggedPath1Counts, checkBoxTaggedPath2Counts, checkBoxTaggedPath3Counts,
                checkBoxTaggedPath4Counts, checkBoxTaggedPath5Counts, checkBoxTaggedPath6Counts, checkBoxTaggedPath7Counts,
                checkBoxTaggedPath0Move, checkBoxTaggedPath1Move, checkBoxTaggedPath2Move, checkBoxTaggedPath3Move,
                checkBoxTaggedPath4Move, checkBoxTaggedPath5Move, checkBoxTaggedPath6Move, checkBoxTaggedPath7Move,
                checkBoxTaggedStatus);
        }

        private void BuildTerminalTab()
        {
            TerminalTabItem = new TabItem();
            Grid page = AddTab(TerminalTabItem);

            RebexTerminalControl = new Grid();
            page.Children.Add(RebexTerminalControl);
        }

        private void BuildWindSpeedTab()
        {
            WindSpeedTabItem = new TabItem();
            Grid page = AddTab(WindSpeedTabItem);

            WindSpeedChart = new Charting.Chart();
            WindSpeedFormHost = new WindowsFormsHost();
            WindSpeedFormHost.Child = WindSpeedChart;

            WindDirectionGauge = new CircularGaugeControl();
            VertWindDirectionGauge = new CircularGaugeControl();
            SonicTemperatureGauge = new CircularGaugeControl();
            HumidityGauge = new CircularGaugeControl();

            comboBoxErrorLimit = CreateComboBox(comboBoxErrorLimit_SelectionChanged);
            labelErrorIndiatorLimit = new Label();
            comboBoxWindDirMute = CreateComboBox(comboBoxWindDirMute_SelectionChanged);
            labelWindDirMute = new Label();
            buttonClearGraph = CreateButton(buttonClearGraph_Click);

            WindDirectionGaugeLabel = new Label();
            VerticalWindDirectionGaugeLabel = new Label();
            TemperatureGaugeLabel = new Label();
            HumidityGaugeLabel = new Label();

            labelHighTemp = new Label();
            labelLowTemp = new Label();
            textBoxDialHighTemp = CreateTextBox(textBoxHighTemp_TextChanged, textBoxHighTemp_PreviewTextInput);
            textBoxDialLowTemp = CreateTextBox(textBoxLowTemp_TextChanged, textBoxLowTemp_PreviewTextInput);

            AddChildren(page,
                WindSpeedFormHost,
                WindDirectionGauge, VertWindDirectionGauge, SonicTemperatureGauge, HumidityGauge,
                comboBoxErrorLimit, labelErrorIndiatorLimit, comboBoxWindDirMute, labelWindDirMute, buttonClearGraph,
                WindDirectionGaugeLabel, VerticalWindDirectionGaugeLabel, TemperatureGaugeLabel, HumidityGaugeLabel,
                labelHighTemp, labelLowTemp, textBoxDialHighTemp, textBoxDialLowTemp);
        }

        private void BuildWindSpeedGraphTab()
        {
            WindSpeedGraphTabItem = new TabItem();
            Grid page = AddTab(WindSpeedGraphTabItem);

            WindGraph = new Charting.Chart();
            WindGraphFormHost = new WindowsFormsHost();
            WindGraphFormHost.Child = WindGraph;

            comboBoxWSGErrorLimit = CreateComboBox(comboBoxWSGErrorLimit_SelectionChanged);
            labelWSGErrorIndiatorLimit = new Label();
            buttonWSGClearGraph = CreateButton(buttonClearGraph_Click);

            AddChildren(page, WindGraphFormHost, comboBoxWSGErrorLimit, labelWSGErrorIndiatorLimit, buttonWSGClearGraph);
        }

        private void BuildWindVectorsTab()
        {
            WindVectorsTabItem = new TabItem();
            Grid page = AddTab(WindVectorsTabItem);

            WindVectorChart = new Charting.Chart();
            WindVectorFormHost = new WindowsFormsHost();
            WindVectorFormHost.Child = WindVectorChart;

            comboBoxVectorErrorLimit = CreateComboBox(comboBoxVectorErrorLimit_SelectionChanged);
            labelVectorErrorIndicator = new Label();
            buttonVectorClearGraph = CreateButton(buttonClearGraph_Click);

            checkBoxGraphU = CreateCheckBox(checkBoxGraphU_Checked, checkBoxGraphU_Unchecked);
            checkBoxGraphV = CreateCheckBox(checkBoxGraphV_Checked, checkBoxGraphV_Unchecked);
            checkBoxGraphW = CreateCheckBox(checkBoxGraphW_Checked, checkBoxGraphW_Unchecked);

            AddChildren(page,
                WindVectorFormHost, comboBoxVectorErrorLimit, labelVectorErrorIndicator, buttonVectorClearGraph,
                checkBoxGraphU, checkBoxGraphV, checkBoxGraphW);
        }

        private void BuildRawSignalsTab()
        {
            RawSignalsTabItem = new TabItem();
            Grid page = AddTab(RawSignalsTabItem);

            RawSignalChart = new Charting.Chart();
            RawSignalsFormHost = new WindowsFormsHost();
            RawSignalsFormHost.Child = RawSignalChart;

            buttonRawSignalDownload = CreateButton(buttonRawSignalDownload_Click);

            checkBoxRawSignal0 = CreateCheckBox(checkBoxRawSignal0_Checked, checkBoxRawSignal0_Unchecked);
            checkBoxRawSignal1 = CreateCheckBox(checkBoxRawSignal1_Checked, checkBoxRawSignal1_Unchecked);
            checkBoxRawSignal2 = CreateCheckBox(checkBoxRawSignal2_Checked, checkBoxRawSignal2_Unchecked);
            checkBoxRawSignal3 = CreateCheckBox(checkBoxRawSignal3_Checked, checkBoxRawSignal3_Unchecked);
            checkBoxRawSignal4 = CreateCheckBox(checkBoxRawSignal4_Checked, checkBoxRawSignal4_Unchecked);
            checkBoxRawSignal5 = CreateCheckBox(checkBoxRawSignal5_Checked, checkBoxRawSignal5_Unchecked);
            checkBoxRawSignal6 = CreateCheckBox(checkBoxRawSignal6_Checked, checkBoxRawSignal6_Unchecked);
            checkBoxRawSignal7 = CreateCheckBox(checkBoxRawSignal7_Checked, checkBoxRawSignal7_Unchecked);

            labelRawSignals = new Label();
            buttonRawSignalCopy = CreateButton(buttonRawSignalCopy_Click);
            buttonRawSignalSave = CreateButton(buttonRawSignalSave_Click);

            AddChildren(page,
                RawSignalsFormHost, buttonRawSignalDownload,
                checkBoxRawSignal0, checkBoxRawSignal1, checkBoxRawSignal2, checkBoxRawSignal3,
                checkBoxRawSignal4, checkBoxRawSignal5, checkBoxRawSignal6, checkBoxRawSignal7,
                labelRawSignals, buttonRawSignalCopy, buttonRawSignalSave);
        }

        private void BuildFilteredSignalsTab()
        {
            FilteredSignalsTabItem = new TabItem();
            Grid page = AddTab(FilteredSignalsTabItem);

            FilteredSignalChart = new Charting.Chart();
            FilteredSignalsFormHost = new WindowsFormsHost();
            FilteredSignalsFormHost.Child = FilteredSignalChart;

            buttonSignalDownload = CreateButton(buttonSignalDownload_Click);

            checkBoxSignal0 = CreateCheckBox(checkBoxSignal0_Checked, checkBoxSignal0_Unchecked);
            checkBoxSignal1 = CreateCheckBox(checkBoxSignal1_Checked, checkBoxSignal1_Unchecked);
            checkBoxSignal2 = CreateCheckBox(checkBoxSignal2_Checked, checkBoxSignal2_Unchecked);
            checkBoxSignal3 = CreateCheckBox(checkBoxSignal3_Checked, checkBoxSignal3_Unchecked);
            checkBoxSignal4 = CreateCheckBox(checkBoxSignal4_Checked, checkBoxSignal4_Unchecked);
            checkBoxSignal5 = CreateCheckBox(checkBoxSignal5_Checked, checkBoxSignal5_Unchecked);
            checkBoxSignal6 = CreateCheckBox(checkBoxSignal6_Checked, checkBoxSignal6_Unchecked);
            checkBoxSignal7 = CreateCheckBox(checkBoxSignal7_Checked, checkBoxSignal7_Unchecked);
            labelSignals = new Label();

            checkBoxEnvelope0 = CreateCheckBox(checkBoxEnvelope0_Checked, checkBoxEnvelope0_Unchecked);
            checkBoxEnvelope1 = CreateCheckBox(checkBoxEnvelope1_Checked, checkBoxEnvelope1_Unchecked);
            checkBoxEnvelope2 = CreateCheckBox(checkBoxEnvelope2_Checked, checkBoxEnvelope2_Unchecked);
            checkBoxEnvelope3 = CreateCheckBox(checkBoxEnvelope3_Checked, checkBoxEnvelope3_Unchecked);
            checkBoxEnvelope4 = CreateCheckBox(checkBoxEnvelope4_Checked, checkBoxEnvelope4_Unchecked);
            checkBoxEnvelope5 = CreateCheckBox(checkBoxEnvelope5_Checked, checkBoxEnvelope5_Unchecked);
            checkBoxEnvelope6 = CreateCheckBox(checkBoxEnvelope6_Checked, checkBoxEnvelope6_Unchecked);
            checkBoxEnvelope7 = CreateCheckBox(checkBoxEnvelope7_Checked, checkBoxEnvelope7_Unchecked);
            labelEnvelopes = new Label();

            buttonSignalCopy = CreateButton(buttonSignalCopy_Click);
            buttonSignalSave = CreateButton(buttonSignalSave_Click);

            AddChildren(page,
                FilteredSignalsFormHost, buttonSignalDownload,
                checkBoxSignal0, checkBoxSignal1, checkBoxSignal2, checkBoxSignal3,
                checkBoxSignal4, checkBoxSignal5, checkBoxSignal6, checkBoxSignal7,
                labelSignals,
                checkBoxEnvelope0, checkBoxEnvelope1, checkBoxEnvelope2, checkBoxEnvelope3,
                checkBoxEnvelope4, checkBoxEnvelope5, checkBoxEnvelope6, checkBoxEnvelope7,
                labelEnvelopes, buttonSignalCopy, buttonSignalSave);
        }

        private void BuildFactoryCommandsTab()
        {
            FactoryCommandsTabItem = new TabItem();
            Grid page = AddTab(FactoryCommandsTabItem);

            // Calibration
            groupBoxCalibrate = new GroupBox();
            labelCalTemp = new Label();
            labelCalRH = new Label();
            textBoxCalTemp = CreateTextBox(textBoxCalTemp_TextChanged, textBoxCalTemp_PreviewTextInput);
            textBoxCalRH = CreateTextBox(textBoxCalRH_TextChanged, textBoxCalRH_PreviewTextInput);
            buttonCalibrate = CreateButton(buttonCalibrate_Click);
            buttonEdgeCal = CreateButton(buttonEdgeCal_Click);
            AddGroup(page, groupBoxCalibrate,
                labelCalTemp, labelCalRH, textBoxCalTemp, textBoxCalRH, buttonCalibrate, buttonEdgeCal);

            // Gains
            groupBoxGain = new GroupBox();
            labelGain0 = new Label();
            labelGain1 = new Label();
            labelGain2 = new Label();
            labelGain3 = new Label();
            labelGain4 = new Label();
            labelGain5 = new Label();
            labelGain6 = new Label();
            labelGain7 = new Label();
            textBoxGain0 = CreateTextBox(textBoxGain0_TextChanged);
            textBoxGain1 = CreateTextBox(textBoxGain1_TextChanged);
            textBoxGain2 = CreateTextBox(textBoxGain2_TextChanged);
            textBoxGain3 = CreateTextBox(textBoxGain3_TextChanged);
            textBoxGain4 = CreateTextBox(textBoxGain4_TextChanged);
            textBoxGain5 = CreateTextBox(textBoxGain5_TextChanged);
            textBoxGain6 = CreateTextBox(textBoxGain6_TextChanged);
            textBoxGain7 = CreateTextBox(textBoxGain7_TextChanged);
            AddGroup(page, groupBoxGain,
                labelGain0, labelGain1, labelGain2, labelGain3, labelGain4, labelGain5, labelGain6, labelGain7,
                textBoxGain0, textBoxGain1, textBoxGain2, textBoxGain3, textBoxGain4, textBoxGain5, textBoxGain6, textBoxGain7);

            // Modes and configurations
            buttonUserMode = CreateButton(buttonUserMode_Click);
            buttonFactoryMode = CreateButton(buttonFactoryMode_Click);
            buttonEngMode = CreateButton(buttonEngMode_Click);
            buttonNVClear = CreateButton(buttonNVClear_Click);
            buttonExit = CreateButton(buttonExit_Click);
            buttonConfigMini = CreateButton(buttonConfigMini_Click);
            buttonConfigMiniWS = CreateButton(buttonConfigMiniWS_Click);
            buttonConfigTriSonica = CreateButton(buttonConfigTriSonica_Click);
            AddChildren(page,
                buttonUserMode, buttonFactoryMode, buttonEngMode, buttonNVClear, buttonExit,
                buttonConfigMini, buttonConfigMiniWS, buttonConfigTriSonica);

            // Sample rate and averaging
            groupBox = new GroupBox();
            textBoxSampleRate = CreateTextBox(textBoxSampleRate_TextChanged, textBoxSampleRate_PreviewTextInput);
            labelSampleRate = new Label();
            labelSampleRateHz = new Label();
            textBoxAverageSize = CreateTextBox(textBoxAverageSize_TextChanged, textBoxAverageSize_PreviewTextInput);
            labelAverageSize = new Label();
            textBoxDataOutputRate = new TextBox();
            labelDataOutputRate = new Label();
            labelDataOutputRateHz = new Label();
            buttonUpdateSampleRateAverageSize = CreateButton(buttonUpdateSampleRateAverageSize_Click);
            AddGroup(page, groupBox,
                textBoxSampleRate, labelSampleRate, labelSampleRateHz,
                textBoxAverageSize, labelAverageSize,
                textBoxDataOutputRate, labelDataOutputRate, labelDataOutputRateHz,
                buttonUpdateSampleRateAverageSize);

            // Firmware version and serial number
            groupBoxFWSN = new GroupBox();
            buttonFWSNLoad = CreateButton(buttonFWSNLoad_Click);
            labelFWVersionText = new Label();
            labelFWVersion = new Label();
            labelSerialNumber = new Label();
            textBoxSerialNumber = new TextBox();
            buttonWriteSN = CreateButton(buttonWriteSN_Click);
            AddGroup(page, groupBoxFWSN,
                buttonFWSNLoad, labelFWVersionText, labelFWVersion, labelSerialNumber, textBoxSerialNumber, buttonWriteSN);

            // Movement and progress
            labelMovementBox = new Label();
            comboBoxMoveValue = new ComboBox();
            progressBarConfig = new ProgressBar();
            labelProgressTitle = new Label();
            labelProgressState = new Label();
            AddChildren(page, labelMovementBox, comboBoxMoveValue, progressBarConfig, labelProgressTitle, labelProgressState);

            // Protocol lock
            ProtocolLockGroup = new GroupBox();
            UnlockRB = new RadioButton();
            EIA_232RB = new RadioButton();
            EIA_422RB = new RadioButton();
            EIA_485RB = new RadioButton();
            AddGroup(page, ProtocolLockGroup, UnlockRB, EIA_232RB, EIA_422RB, EIA_485RB);
        }

        #endregion

        #region Layout helpers

        private Grid AddTab(TabItem tabItem)
        {
            Grid page = new Grid();
            tabItem.Content = page;
            TriSonicaTabControl.Items.Add(tabItem);
            return page;
        }

        private static void AddGroup(Panel parent, GroupBox group, params UIElement[] children)
        {
            Grid content = new Grid();
            AddChildren(content, children);
            group.Content = content;
            parent.Children.Add(group);
        }

        private static void AddChildren(Panel parent, params UIElement[] children)
        {
            foreach (UIElement child in children)
            {
                parent.Children.Add(child);
            }
        }

        private static Button CreateButton(RoutedEventHandler click)
        {
            Button button = new Button();
            button.Click += click;
            return button;
        }

        private static CheckBox CreateCheckBox(RoutedEventHandler onChecked, RoutedEventHandler onUnchecked)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Checked += onChecked;
            checkBox.Unchecked += onUnchecked;
            return checkBox;
        }

        private static ComboBox CreateComboBox(SelectionChangedEventHandler selectionChanged)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.SelectionChanged += selectionChanged;
            return comboBox;
        }

        private static TextBox CreateTextBox(TextChangedEventHandler textChanged, TextCompositionEventHandler previewTextInput = null)
        {
            TextBox textBox = new TextBox();
            if (previewTextInput != null)
            {
                textBox.PreviewTextInput += previewTextInput;
            }
            textBox.TextChanged += textChanged;
            return textBox;
        }

        #endregion
    }
}
