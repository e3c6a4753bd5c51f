/*
 * Builds the whole main window in code: InitializeComponent makes a root grid holding one tab
 * control, then calls one builder per page. Each builder creates its controls, stores them in the
 * internal fields declared below, attaches their event handlers and passes them to AddTab,
 * AddGroup and AddChildren, which apply one shared layout of wrap panels, margins and minimum
 * widths. The order of the builder calls is the order of the tabs, because each page is appended
 * to the tab control's items as it is built. Handlers are attached before initial values are set,
 * so some handlers already run while the window is being built, before later fields are assigned.
 */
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

        /// <summary>
        /// Assigned the window itself at the start of InitializeComponent, so this field and this
        /// always refer to the same object once construction has begun.
        /// </summary>
        internal MainWindow TriSonica;
        /// <summary>
        /// The only child of the root grid. AddTab and BuildTerminalTab both append to its Items,
        /// so it must be assigned before any builder runs, and the order of the builder calls fixes
        /// the tab order.
        /// </summary>
        internal TabControl TriSonicaTabControl;

        // Settings tab
        internal TabItem SettingsTabItem;
        /// <summary>
        /// Calibration inputs on the Settings tab. They sit on a different page from the Factory
        /// Commands calibration fields but follow the same label, box and button pattern.
        /// </summary>
        internal GroupBox groupBoxSettingsCalibrate;
        internal Label labelSettingsCalTemp, labelSettingsCalRH;
        internal TextBox textBoxSettingsCalTemp, textBoxSettingsCalRH;
        /// <summary>
        /// Wired to buttonCalibrate_Click, the same handler as the Calibrate button on the Factory
        /// Commands tab, so both buttons run one action and a change to that handler affects both.
        /// </summary>
        internal Button buttonSettingsCalibrate;
        /// <summary>
        /// AddChildren gives this bar, like every text box and combo box, a minimum width of 100 so
        /// it keeps a visible width inside a wrap panel.
        /// </summary>
        internal ProgressBar progressBarCalibrate;
        internal Label labelProgressCalibrate;

        /// <summary>
        /// Serial port group. The port list starts empty, the baud list opens on 115200 (index 4)
        /// and the parity list opens on None (index 0).
        /// </summary>
        internal GroupBox Port_groupBox;
        /// <summary>
        /// Only Port_comboBox has handlers attached here, for preview mouse down and selection
        /// changes. Baud_comboBox and Parity_comboBox get their items and initial selection but no
        /// selection handler.
        /// </summary>
        internal ComboBox Port_comboBox, Baud_comboBox, Parity_comboBox;
        /// <summary>
        /// SettingsButton is created disabled in BuildSettingsTab. Nothing in this layout enables
        /// it.
        /// </summary>
        internal Button SettingsButton, ButtonLogData;
        /// <summary>
        /// The two value labels are created with no content and sit after their caption labels in
        /// the same wrap panel.
        /// </summary>
        internal Label labelSettingsFWVersionText, labelSettingsFWVersion, labelSettingsSNText, labelSettingsSN;

        /// <summary>
        /// Firmware update group: a file name box, a browse button, an update button, and a
        /// progress bar with its status label.
        /// </summary>
        internal GroupBox Update_groupBox;
        internal Label labelUpdateFile;
        /// <summary>
        /// A plain TextBox with no input filter or change handler attached here.
        /// </summary>
        internal TextBox textBoxUpdateFile;
        internal Button buttonBrowseUpdateFileName, UpdateButton;
        internal ProgressBar progressBarProgramUpdate;
        internal Label labelProgressUpdateFile;

        /// <summary>
        /// Holds two parallel sets of check boxes with matching captions: the plain ones control
        /// what is shown and the Tagged ones what is tagged. Several plain boxes share one handler
        /// pair per family, but each tagged box with handlers has its own pair.
        /// </summary>
        internal GroupBox groupBoxDisplay;
        /// <summary>
        /// Created with no content. It is placed first in the display group's wrap panel, ahead of
        /// the buttons.
        /// </summary>
        internal Label labelKalman;
        internal Button buttonNVWrite, buttonTagAll, buttonUntagAll, buttonShowAll, buttonHideAll, buttonShowDefault;
        /// <summary>
        /// Four caption labels that divide the display group's single wrap panel into show,
        /// engineering show, tag and engineering tag runs.
        /// </summary>
        internal Label labelParamEnabled, labelTagEnabled, labelParamEnabled2, labelTagEnabled2;
        internal CheckBox checkBoxWindSpeed, checkBoxWindSpeed2D, checkBoxWindDirectionTheta, checkBoxWindDirectionPhi;
        internal CheckBox checkBoxUAxis, checkBoxVAxis, checkBoxWAxis;
        internal CheckBox checkBoxSonicTemp, checkBoxSpeedofSound, checkBoxRHTempSensor, checkBoxRHSensor;
        internal CheckBox checkBoxHumidity, checkBoxDewPoint, checkBoxPressureTemp, checkBoxPressureSensor, checkBoxAirDensity;
        /// <summary>
        /// Level X, Y and Z share one handler pair, and so do Pitch and Roll. A shared handler can
        /// tell its boxes apart only through its sender.
        /// </summary>
        internal CheckBox checkBoxLevelX, checkBoxLevelY, checkBoxLevelZ, checkBoxPitch, checkBoxRoll;
        internal CheckBox checkBoxMagneticT, checkBoxMagneticX, checkBoxMagneticY, checkBoxMagneticZ;
        internal CheckBox checkBoxHeading, checkBoxTrueHeading;
        internal CheckBox checkBoxSpeedofSoundPathA, checkBoxSpeedofSoundPathB, checkBoxSpeedofSoundPathC, checkBoxSpeedofSoundPathD;
        internal CheckBox checkBoxAirSpeedPathA, checkBoxAirSpeedPathB, checkBoxAirSpeedPathC, checkBoxAirSpeedPathD;
        /// <summary>
        /// All eight per-path count boxes share one handler pair, and so do the eight per-path move
        /// boxes.
        /// </summary>
        internal CheckBox checkBoxPath0Counts, checkBoxPath1Counts, checkBoxPath2Counts, checkBoxPath3Counts;
        internal CheckBox checkBoxPath4Counts, checkBoxPath5Counts, checkBoxPath6Counts, checkBoxPath7Counts;
        internal CheckBox checkBoxPath0Move, checkBoxPath1Move, checkBoxPath2Move, checkBoxPath3Move;
        internal CheckBox checkBoxPath4Move, checkBoxPath5Move, checkBoxPath6Move, checkBoxPath7Move;
        /// <summary>
        /// Created with new rather than CreateCheckBox, so no Checked or Unchecked handler is
        /// attached to either box here.
        /// </summary>
        internal CheckBox checkBoxStatus, checkBoxKalman;
        /// <summary>
        /// Tagged counterparts of the shown boxes above. Apart from the Status box, each has a
        /// handler pair of its own, including the level, compass and per-path boxes.
        /// </summary>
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
        /// <summary>
        /// Like the plain Status box, created with new and without handlers.
        /// </summary>
        internal CheckBox checkBoxTaggedStatus;

        /// <summary>
        /// Four path distance boxes paired with Path 0 to Path 3 labels. The boxes are plain
        /// TextBoxes with no filter or change handler.
        /// </summary>
        internal GroupBox groupBoxDistance;
        internal Label labelDistance0, labelDistance1, labelDistance2, labelDistance3;
        internal TextBox textBoxDistance0, textBoxDistance1, textBoxDistance2, textBoxDistance3;

        /// <summary>
        /// Four path offset boxes laid out the same way as the distances, also with no handlers.
        /// </summary>
        internal GroupBox groupBoxOffset;
        internal Label labelOffset0, labelOffset1, labelOffset2, labelOffset3;
        internal TextBox textBoxOffset0, textBoxOffset1, textBoxOffset2, textBoxOffset3;

        /// <summary>
        /// Output rate group on the Settings tab, separate from the factory tab's sample rate
        /// group.
        /// </summary>
        internal GroupBox groupBoxSettingsOutputRate;
        internal Label labelSettingsOutputRate;
        /// <summary>
        /// This box is built with the calibration temperature box's TextChanged and
        /// PreviewTextInput handlers, so both boxes run the same handlers, and editing those
        /// handlers changes both.
        /// </summary>
        internal TextBox textBoxSettingsOutputRate;
        internal Button buttonSettingsOutputRate;

        // Terminal tab
        internal TabItem TerminalTabItem;
        /// <summary>
        /// An empty grid used directly as the Terminal tab's content rather than a wrap panel, so a
        /// child placed in it can stretch over the whole tab area.
        /// </summary>
        internal Grid RebexTerminalControl;

        // Wind speed tab
        internal TabItem WindSpeedTabItem;
        /// <summary>
        /// The charts are Windows Forms controls, so each chart is placed inside a
        /// WindowsFormsHost, and the host, not the chart, is added to the WPF page.
        /// </summary>
        internal WindowsFormsHost WindSpeedFormHost;
        internal Charting.Chart WindSpeedChart;
        /// <summary>
        /// Direction runs from the gauge default minimum to 360, and vertical direction from -90 to
        /// 90. The temperature and humidity gauges keep the control's default range.
        /// </summary>
        internal CircularGaugeControl WindDirectionGauge, VertWindDirectionGauge, SonicTemperatureGauge, HumidityGauge;
        /// <summary>
        /// The error limit and direction mute lists get their selection handlers before their
        /// items, so selecting index 0 during construction already calls those handlers.
        /// </summary>
        internal ComboBox comboBoxErrorLimit;
        internal Label labelErrorIndiatorLimit;
        internal ComboBox comboBoxWindDirMute;
        internal Label labelWindDirMute;
        /// <summary>
        /// The Clear buttons on the Wind Speed, Wind Speed Graph and Wind Vectors tabs all use
        /// buttonClearGraph_Click.
        /// </summary>
        internal Button buttonClearGraph;
        internal Label WindDirectionGaugeLabel, VerticalWindDirectionGaugeLabel, TemperatureGaugeLabel, HumidityGaugeLabel;
        internal Label labelHighTemp, labelLowTemp;
        /// <summary>
        /// Each of the high and low temperature boxes has its own TextChanged and PreviewTextInput
        /// handlers.
        /// </summary>
        internal TextBox textBoxDialHighTemp, textBoxDialLowTemp;

        // Wind speed graph tab
        internal TabItem WindSpeedGraphTabItem;
        internal WindowsFormsHost WindGraphFormHost;
        /// <summary>
        /// Has four chart areas and six series. BuildWindSpeedGraphTab moves four of the series off
        /// the first area after CreateChart returns.
        /// </summary>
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
        /// <summary>
        /// The U, V and W boxes start checked, so each Checked handler runs once while the Wind
        /// Vectors tab is built.
        /// </summary>
        internal CheckBox checkBoxGraphU, checkBoxGraphV, checkBoxGraphW;

        // Raw signals tab
        internal TabItem RawSignalsTabItem;
        internal WindowsFormsHost RawSignalsFormHost;
        internal Charting.Chart RawSignalChart;
        internal Button buttonRawSignalDownload;
        /// <summary>
        /// Eight raw signal boxes, one per series on the raw chart. All start checked, so each
        /// Checked handler runs during construction.
        /// </summary>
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
        /// <summary>
        /// Envelope boxes for the filtered chart's second eight series. Like the signal boxes, they
        /// start checked.
        /// </summary>
        internal CheckBox checkBoxEnvelope0, checkBoxEnvelope1, checkBoxEnvelope2, checkBoxEnvelope3;
        internal CheckBox checkBoxEnvelope4, checkBoxEnvelope5, checkBoxEnvelope6, checkBoxEnvelope7;
        internal Label labelEnvelopes;
        internal Button buttonSignalCopy, buttonSignalSave;

        // Factory commands tab
        internal TabItem FactoryCommandsTabItem;
        internal GroupBox groupBoxCalibrate;
        internal Label labelCalTemp, labelCalRH;
        internal TextBox textBoxCalTemp, textBoxCalRH;
        /// <summary>
        /// buttonCalibrate_Click is also used by the Settings tab's Calibrate button.
        /// </summary>
        internal Button buttonCalibrate, buttonEdgeCal;
        internal GroupBox groupBoxGain;
        internal Label labelGain0, labelGain1, labelGain2, labelGain3, labelGain4, labelGain5, labelGain6, labelGain7;
        /// <summary>
        /// The gain boxes get only a TextChanged handler. CreateTextBox skips the input filter when
        /// none is passed.
        /// </summary>
        internal TextBox textBoxGain0, textBoxGain1, textBoxGain2, textBoxGain3, textBoxGain4, textBoxGain5, textBoxGain6, textBoxGain7;
        /// <summary>
        /// The mode, flash and configure buttons are added straight to the factory page rather than
        /// placed in a group box.
        /// </summary>
        internal Button buttonUserMode, buttonFactoryMode, buttonEngMode, buttonNVClear, buttonExit;
        internal Button buttonConfigMini, buttonConfigMiniWS, buttonConfigTriSonica;
        internal GroupBox groupBoxSampleRate;
        internal TextBox textBoxSampleRate;
        internal Label labelSampleRate, labelSampleRateHz;
        internal TextBox textBoxAverageSize;
        internal Label labelAverageSize;
        /// <summary>
        /// A plain TextBox in the sample rate group with no handlers, unlike the sample rate and
        /// average size boxes beside it.
        /// </summary>
        internal TextBox textBoxDataOutputRate;
        internal Label labelDataOutputRate, labelDataOutputRateHz;
        internal Button buttonUpdateSampleRateAverageSize;
        internal GroupBox groupBoxFWSN;
        internal Button buttonFWSNLoad;
        internal Label labelFWVersionText, labelFWVersion, labelSerialNumber;
        internal TextBox textBoxSerialNumber;
        internal Button buttonWriteSN;
        internal Label labelMovementBox;
        /// <summary>
        /// Created with no items here.
        /// </summary>
        internal ComboBox comboBoxMoveValue;
        internal ProgressBar progressBarConfig;
        internal Label labelProgressTitle, labelProgressState;
        internal GroupBox ProtocolLockGroup;
        /// <summary>
        /// These four buttons are placed in the same wrap panel and have no GroupName, so by WPF's
        /// default grouping, checking one clears the others. None starts checked.
        /// </summary>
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
            Title = "TriSonica";
            Width = 1100;
            Height = 800;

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

        /// <summary>
        /// Fills the Settings page, the first tab added. Groups flow left to right and wrap in this
        /// order: calibration, serial port, firmware update, display, path distances, path offsets
        /// and output rate.
        /// </summary>
        private void BuildSettingsTab()
        {
            SettingsTabItem = new TabItem { Header = "Settings" };
            // Passing true wraps the page in a vertical scroll viewer. The returned panel is the
            // inner wrap panel, which is where every group goes.
            Panel page = AddTab(SettingsTabItem, true);

            // Calibration
            groupBoxSettingsCalibrate = new GroupBox { Header = "Calibration" };
            labelSettingsCalTemp = new Label { Content = "Temperature (C)" };
            labelSettingsCalRH = new Label { Content = "Humidity (%RH)" };
            // Each calibration box gets its own TextChanged and PreviewTextInput handlers. The
            // text starts empty, so TextChanged does not fire during construction.
            textBoxSettingsCalTemp = CreateTextBox(textBoxSettingsCalTemp_TextChanged, textBoxSettingsCalTemp_PreviewTextInput);
            textBoxSettingsCalRH = CreateTextBox(textBoxSettingsCalRH_TextChanged, textBoxSettingsCalRH_PreviewTextInput);
            buttonSettingsCalibrate = CreateButton("Calibrate", buttonCalibrate_Click);
            progressBarCalibrate = new ProgressBar();
            labelProgressCalibrate = new Label();
            // AddGroup places these children in a wrap panel inside the group box in argument
            // order, so each label comes right before the box it names.
            AddGroup(page, groupBoxSettingsCalibrate,
                labelSettingsCalTemp, textBoxSettingsCalTemp, labelSettingsCalRH, textBoxSettingsCalRH,
                buttonSettingsCalibrate, progressBarCalibrate, labelProgressCalibrate);

            // Serial port
            Port_groupBox = new GroupBox { Header = "Serial Port" };
            Port_comboBox = new ComboBox();
            // Only the handlers are attached here. The combo gets no items, so its selection
            // starts at -1 and SelectionChanged does not fire during construction.
            Port_comboBox.PreviewMouseDown += Port_comboBox_PreviewMouseDown;
            Port_comboBox.SelectionChanged += Port_comboBox_SelectionChanged;
            Baud_comboBox = new ComboBox();
            // Adds the five rates and then selects index 4, so the list opens on "115200". If the
            // list changes, this index must still point at the intended rate.
            AddChoices(Baud_comboBox, 4, "9600", "19200", "38400", "57600", "115200");
            Parity_comboBox = new ComboBox();
            // Index 0 selects "None". No handler is attached, so this initial selection calls
            // nothing.
            AddChoices(Parity_comboBox, 0, "None", "Even", "Odd");
            SettingsButton = CreateButton("Read Settings", SettingsButton_Click);
            // Starts disabled, and no enabling happens during the build.
            SettingsButton.IsEnabled = false;
            ButtonLogData = CreateButton("Start Logging Data", ButtonLogData_Click);
            labelSettingsFWVersionText = new Label { Content = "Firmware Version:" };
            labelSettingsFWVersion = new Label();
            labelSettingsSNText = new Label { Content = "Serial Number:" };
            labelSettingsSN = new Label();
            AddGroup(page, Port_groupBox,
                Port_comboBox, Baud_comboBox, Parity_comboBox, SettingsButton, ButtonLogData,
                labelSettingsFWVersionText, labelSettingsFWVersion, labelSettingsSNText, labelSettingsSN);

            // Firmware update
            Update_groupBox = new GroupBox { Header = "Firmware Update" };
            labelUpdateFile = new Label { Content = "Firmware File:" };
            textBoxUpdateFile = new TextBox();
            buttonBrowseUpdateFileName = CreateButton("Browse...", buttonBrowseUpdateFileName_Click);
            UpdateButton = CreateButton("Update Firmware", UpdateButton_Click);
            progressBarProgramUpdate = new ProgressBar();
            labelProgressUpdateFile = new Label();
            AddGroup(page, Update_groupBox,
                labelUpdateFile, textBoxUpdateFile, buttonBrowseUpdateFileName, UpdateButton,
                progressBarProgramUpdate, labelProgressUpdateFile);

            // Built by a separate method into the same page, so the display group flows between
            // the firmware update group and the path distance group.
            BuildDisplayGroup(page);

            // Path distances
            groupBoxDistance = new GroupBox { Header = "Path Distances" };
            labelDistance0 = new Label { Content = "Path 0" };
            labelDistance1 = new Label { Content = "Path 1" };
            labelDistance2 = new Label { Content = "Path 2" };
            labelDistance3 = new Label { Content = "Path 3" };
            textBoxDistance0 = new TextBox();
            textBoxDistance1 = new TextBox();
            textBoxDistance2 = new TextBox();
            textBoxDistance3 = new TextBox();
            AddGroup(page, groupBoxDistance,
                labelDistance0, textBoxDistance0, labelDistance1, textBoxDistance1,
                labelDistance2, textBoxDistance2, labelDistance3, textBoxDistance3);

            // Path offsets
            groupBoxOffset = new GroupBox { Header = "Path Offsets" };
            labelOffset0 = new Label { Content = "Path 0" };
            labelOffset1 = new Label { Content = "Path 1" };
            labelOffset2 = new Label { Content = "Path 2" };
            labelOffset3 = new Label { Content = "Path 3" };
            textBoxOffset0 = new TextBox();
            textBoxOffset1 = new TextBox();
            textBoxOffset2 = new TextBox();
            textBoxOffset3 = new TextBox();
            AddGroup(page, groupBoxOffset,
                labelOffset0, textBoxOffset0, labelOffset1, textBoxOffset1,
                labelOffset2, textBoxOffset2, labelOffset3, textBoxOffset3);

            // Output rate
            groupBoxSettingsOutputRate = new GroupBox { Header = "Output Rate" };
            labelSettingsOutputRate = new Label { Content = "Output Rate (Hz)" };
            // Uses the calibration temperature box's handlers. Those handlers therefore run for
            // output rate edits as well as temperature edits.
            textBoxSettingsOutputRate = CreateTextBox(textBoxSettingsCalTemp_TextChanged, textBoxSettingsCalTemp_PreviewTextInput);
            buttonSettingsOutputRate = CreateButton("Set Output Rate", buttonSettingsOutputRate_Click);
            AddGroup(page, groupBoxSettingsOutputRate,
                labelSettingsOutputRate, textBoxSettingsOutputRate, buttonSettingsOutputRate);
        }

        /// <summary>
        /// Creates the display group's buttons, caption labels and every show and tag check box,
        /// then adds them all to one wrap panel in a single AddGroup call.
        /// </summary>
        private void BuildDisplayGroup(Panel page)
        {
            groupBoxDisplay = new GroupBox { Header = "Display" };
            labelKalman = new Label();
            buttonNVWrite = CreateButton("Write to Flash", buttonNVWrite_Click);
            buttonTagAll = CreateButton("Tag All", buttonTagAll_Click);
            buttonUntagAll = CreateButton("Untag All", buttonUntagAll_Click);
            buttonShowAll = CreateButton("Show All", buttonShowAll_Click);
            buttonHideAll = CreateButton("Hide All", buttonHideAll_Click);
            buttonShowDefault = CreateButton("Show Default", buttonShowDefault_Click);
            labelParamEnabled = new Label { Content = "Show:" };
            labelTagEnabled = new Label { Content = "Tag:" };
            labelParamEnabled2 = new Label { Content = "Show (engineering):" };
            labelTagEnabled2 = new Label { Content = "Tag (engineering):" };

            // Displayed parameters
            checkBoxWindSpeed = CreateCheckBox("Wind Speed 3D", checkBoxWindSpeed_Checked, checkBoxWindSpeed_Unchecked);
            checkBoxWindSpeed2D = CreateCheckBox("Wind Speed 2D", checkBoxWindSpeed2D_Checked, checkBoxWindSpeed2D_Unchecked);
            checkBoxWindDirectionTheta = CreateCheckBox("Wind Direction", checkBoxWindDirectionTheta_Checked, checkBoxWindDirectionTheta_Unchecked);
            checkBoxWindDirectionPhi = CreateCheckBox("Vertical Wind Direction", checkBoxWindDirectionPhi_Checked, checkBoxWindDirectionPhi_Unchecked);
            checkBoxUAxis = CreateCheckBox("U Vector", checkBoxUAxis_Checked, checkBoxUAxis_Unchecked);
            checkBoxVAxis = CreateCheckBox("V Vector", checkBoxVAxis_Checked, checkBoxVAxis_Unchecked);
            checkBoxWAxis = CreateCheckBox("W Vector", checkBoxWAxis_Checked, checkBoxWAxis_Unchecked);
            checkBoxSonicTemp = CreateCheckBox("Sonic Temp", checkBoxSonicTemp_Checked, checkBoxSonicTemp_Unchecked);
            checkBoxSpeedofSound = CreateCheckBox("Speed of Sound", checkBoxSpeedofSound_Checked, checkBoxSpeedofSound_Unchecked);
            checkBoxRHTempSensor = CreateCheckBox("RH Temp Sensor", checkBoxRHTempSensor_Checked, checkBoxRHTempSensor_Unchecked);
            checkBoxRHSensor = CreateCheckBox("RH Sensor", checkBoxRHSensor_Checked, checkBoxRHSensor_Unchecked);
            checkBoxHumidity = CreateCheckBox("Humidity", checkBoxHumidity_Checked, checkBoxHumidity_Unchecked);
            checkBoxDewPoint = CreateCheckBox("Dew Point", checkBoxDewPoint_Checked, checkBoxDewPoint_Unchecked);
            checkBoxPressureTemp = CreateCheckBox("Pressure Temp", checkBoxPressureTemp_Checked, checkBoxPressureTemp_Unchecked);
            checkBoxPressureSensor = CreateCheckBox("Pressure", checkBoxPressureSensor_Checked, checkBoxPressureSensor_Unchecked);
            checkBoxAirDensity = CreateCheckBox("Air Density", checkBoxAirDensity_Checked, checkBoxAirDensity_Unchecked);
            // The three level boxes share checkBoxLevelSensor_Checked and
            // checkBoxLevelSensor_Unchecked.
            checkBoxLevelX = CreateCheckBox("Level X", checkBoxLevelSensor_Checked, checkBoxLevelSensor_Unchecked);
            checkBoxLevelY = CreateCheckBox("Level Y", checkBoxLevelSensor_Checked, checkBoxLevelSensor_Unchecked);
            checkBoxLevelZ = CreateCheckBox("Level Z", checkBoxLevelSensor_Checked, checkBoxLevelSensor_Unchecked);
            // Pitch and Roll share the tilt handler pair.
            checkBoxPitch = CreateCheckBox("Pitch", checkBoxTiltSensor_Checked, checkBoxTiltSensor_Unchecked);
            checkBoxRoll = CreateCheckBox("Roll", checkBoxTiltSensor_Checked, checkBoxTiltSensor_Unchecked);
            // Compass temperature has its own pair, while Compass X, Y and Z on the next lines
            // share checkBoxCompassSensor_Checked and checkBoxCompassSensor_Unchecked.
            checkBoxMagneticT = CreateCheckBox("Compass Temp", checkBoxCompassTemp_Checked, checkBoxCompassTemp_Unchecked);
            checkBoxMagneticX = CreateCheckBox("Compass X", checkBoxCompassSensor_Checked, checkBoxCompassSensor_Unchecked);
            checkBoxMagneticY = CreateCheckBox("Compass Y", checkBoxCompassSensor_Checked, checkBoxCompassSensor_Unchecked);
            checkBoxMagneticZ = CreateCheckBox("Compass Z", checkBoxCompassSensor_Checked, checkBoxCompassSensor_Unchecked);
            checkBoxHeading = CreateCheckBox("Compass Heading", checkBoxCompassHeading_Checked, checkBoxCompassHeading_Unchecked);
            checkBoxTrueHeading = CreateCheckBox("True Heading", checkBoxTrueHeading_Checked, checkBoxTrueHeading_Unchecked);
            // Speed of sound paths A to D share one handler pair, and air speed paths A to D share
            // another.
            checkBoxSpeedofSoundPathA = CreateCheckBox("Speed of Sound Path A", checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxSpeedofSoundPathB = CreateCheckBox("Speed of Sound Path B", checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxSpeedofSoundPathC = CreateCheckBox("Speed of Sound Path C", checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxSpeedofSoundPathD = CreateCheckBox("Speed of Sound Path D", checkBoxSpeedofSoundPath_Checked, checkBoxSpeedofSoundPath_Unchecked);
            checkBoxAirSpeedPathA = CreateCheckBox("Air Speed Path A", checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxAirSpeedPathB = CreateCheckBox("Air Speed Path B", checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxAirSpeedPathC = CreateCheckBox("Air Speed Path C", checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            checkBoxAirSpeedPathD = CreateCheckBox("Air Speed Path D", checkBoxAirSpeedPath_Checked, checkBoxAirSpeedPath_Unchecked);
            // Path 0 to 7 counts share checkBoxPathCounts_Checked and
            // checkBoxPathCounts_Unchecked. The move boxes below share checkBoxPathMove_Checked
            // and checkBoxPathMove_Unchecked.
            checkBoxPath0Counts = CreateCheckBox("Path 0 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath1Counts = CreateCheckBox("Path 1 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath2Counts = CreateCheckBox("Path 2 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath3Counts = CreateCheckBox("Path 3 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath4Counts = CreateCheckBox("Path 4 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath5Counts = CreateCheckBox("Path 5 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath6Counts = CreateCheckBox("Path 6 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath7Counts = CreateCheckBox("Path 7 Counts", checkBoxPathCounts_Checked, checkBoxPathCounts_Unchecked);
            checkBoxPath0Move = CreateCheckBox("Path 0 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath1Move = CreateCheckBox("Path 1 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath2Move = CreateCheckBox("Path 2 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath3Move = CreateCheckBox("Path 3 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath4Move = CreateCheckBox("Path 4 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath5Move = CreateCheckBox("Path 5 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath6Move = CreateCheckBox("Path 6 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            checkBoxPath7Move = CreateCheckBox("Path 7 Move", checkBoxPathMove_Checked, checkBoxPathMove_Unchecked);
            // Status and Kalman are made without CreateCheckBox, so they get their captions only,
            // with no handlers attached.
            checkBoxStatus = new CheckBox { Content = "Status" };
            checkBoxKalman = new CheckBox { Content = "Kalman Filter" };

            // Tagged parameters
            checkBoxTaggedWindSpeed = CreateCheckBox("Wind Speed 3D", checkBoxTaggedWindSpeed_Checked, checkBoxTaggedWindSpeed_Unchecked);
            checkBoxTaggedWindSpeed2D = CreateCheckBox("Wind Speed 2D", checkBoxTaggedWindSpeed2D_Checked, checkBoxTaggedWindSpeed2D_Unchecked);
            checkBoxTaggedWindDirectionTheta = CreateCheckBox("Wind Direction", checkBoxTaggedWindDirectionTheta_Checked, checkBoxTaggedWindDirectionTheta_Unchecked);
            checkBoxTaggedWindDirectionPhi = CreateCheckBox("Vertical Wind Direction", checkBoxTaggedWindDirectionPhi_Checked, checkBoxTaggedWindDirectionPhi_Unchecked);
            checkBoxTaggedUAxis = CreateCheckBox("U Vector", checkBoxTaggedUAxis_Checked, checkBoxTaggedUAxis_Unchecked);
            checkBoxTaggedVAxis = CreateCheckBox("V Vector", checkBoxTaggedVAxis_Checked, checkBoxTaggedVAxis_Unchecked);
            checkBoxTaggedWAxis = CreateCheckBox("W Vector", checkBoxTaggedWAxis_Checked, checkBoxTaggedWAxis_Unchecked);
            checkBoxTaggedSonicTemp = CreateCheckBox("Sonic Temp", checkBoxTaggedSonicTemp_Checked, checkBoxTaggedSonicTemp_Unchecked);
            checkBoxTaggedSpeedofSound = CreateCheckBox("Speed of Sound", checkBoxTaggedSpeedofSound_Checked, checkBoxTaggedSpeedofSound_Unchecked);
            checkBoxTaggedRHTempSensor = CreateCheckBox("RH Temp Sensor", checkBoxTaggedRHTempSensor_Checked, checkBoxTaggedRHTempSensor_Unchecked);
            checkBoxTaggedRHSensor = CreateCheckBox("RH Sensor", checkBoxTaggedRHSensor_Checked, checkBoxTaggedRHSensor_Unchecked);
            checkBoxTaggedHumidity = CreateCheckBox("Humidity", checkBoxTaggedHumidity_Checked, checkBoxTaggedHumidity_Unchecked);
            checkBoxTaggedDewPoint = CreateCheckBox("Dew Point", checkBoxTaggedDewPoint_Checked, checkBoxTaggedDewPoint_Unchecked);
            checkBoxTaggedPressureTemp = CreateCheckBox("Pressure Temp", checkBoxTaggedPressureTemp_Checked, checkBoxTaggedPressureTemp_Unchecked);
            checkBoxTaggedPressureSensor = CreateCheckBox("Pressure", checkBoxTaggedPressureSensor_Checked, checkBoxTaggedPressureSensor_Unchecked);
            checkBoxTaggedAirDensity = CreateCheckBox("Air Density", checkBoxTaggedAirDensity_Checked, checkBoxTaggedAirDensity_Unchecked);
            checkBoxTaggedLevelX = CreateCheckBox("Level X", checkBoxTaggedLevelXSensor_Checked, checkBoxTaggedLevelXSensor_Unchecked);
            checkBoxTaggedLevelY = CreateCheckBox("Level Y", checkBoxTaggedLevelYSensor_Checked, checkBoxTaggedLevelYSensor_Unchecked);
            checkBoxTaggedLevelZ = CreateCheckBox("Level Z", checkBoxTaggedLevelZSensor_Checked, checkBoxTaggedLevelZSensor_Unchecked);
            checkBoxTaggedPitch = CreateCheckBox("Pitch", checkBoxTaggedPitch_Checked, checkBoxTaggedPitch_Unchecked);
            checkBoxTaggedRoll = CreateCheckBox("Roll", checkBoxTaggedRoll_Checked, checkBoxTaggedRoll_Unchecked);
            checkBoxTaggedMagneticT = CreateCheckBox("Compass Temp", checkBoxTaggedCompassTemp_Checked, checkBoxTaggedCompassTemp_Unchecked);
            checkBoxTaggedMagneticX = CreateCheckBox("Compass X", checkBoxTaggedCompassSensorX_Checked, checkBoxTaggedCompassSensorX_Unchecked);
            checkBoxTaggedMagneticY = CreateCheckBox("Compass Y", checkBoxTaggedCompassSensorY_Checked, checkBoxTaggedCompassSensorY_Unchecked);
            checkBoxTaggedMagneticZ = CreateCheckBox("Compass Z", checkBoxTaggedCompassSensorZ_Checked, checkBoxTaggedCompassSensorZ_Unchecked);
            checkBoxTaggedHeading = CreateCheckBox("Compass Heading", checkBoxTaggedCompassHeading_Checked, checkBoxTaggedCompassHeading_Unchecked);
            checkBoxTaggedTrueHeading = CreateCheckBox("True Heading", checkBoxTaggedTrueHeading_Checked, checkBoxTaggedTrueHeading_Unchecked);
            checkBoxTaggedSpeedofSoundPathA = CreateCheckBox("Speed of Sound Path A", checkBoxTaggedSpeedofSoundPathA_Checked, checkBoxTaggedSpeedofSoundPathA_Unchecked);
            checkBoxTaggedSpeedofSoundPathB = CreateCheckBox("Speed of Sound Path B", checkBoxTaggedSpeedofSoundPathB_Checked, checkBoxTaggedSpeedofSoundPathB_Unchecked);
            checkBoxTaggedSpeedofSoundPathC = CreateCheckBox("Speed of Sound Path C", checkBoxTaggedSpeedofSoundPathC_Checked, checkBoxTaggedSpeedofSoundPathC_Unchecked);
            checkBoxTaggedSpeedofSoundPathD = CreateCheckBox("Speed of Sound Path D", checkBoxTaggedSpeedofSoundPathD_Checked, checkBoxTaggedSpeedofSoundPathD_Unchecked);
            checkBoxTaggedAirSpeedPathA = CreateCheckBox("Air Speed Path A", checkBoxTaggedAirSpeedPathA_Checked, checkBoxTaggedAirSpeedPathA_Unchecked);
            checkBoxTaggedAirSpeedPathB = CreateCheckBox("Air Speed Path B", checkBoxTaggedAirSpeedPathB_Checked, checkBoxTaggedAirSpeedPathB_Unchecked);
            checkBoxTaggedAirSpeedPathC = CreateCheckBox("Air Speed Path C", checkBoxTaggedAirSpeedPathC_Checked, checkBoxTaggedAirSpeedPathC_Unchecked);
            checkBoxTaggedAirSpeedPathD = CreateCheckBox("Air Speed Path D", checkBoxTaggedAirSpeedPathD_Checked, checkBoxTaggedAirSpeedPathD_Unchecked);
            // The tagged per-path count and move handlers carry the path number in their names, 0
            // to 7, matching the box captions.
            checkBoxTaggedPath0Counts = CreateCheckBox("Path 0 Counts", checkBoxTaggedPathCounts0_Checked, checkBoxTaggedPathCounts0_Unchecked);
            checkBoxTaggedPath1Counts = CreateCheckBox("Path 1 Counts", checkBoxTaggedPathCounts1_Checked, checkBoxTaggedPathCounts1_Unchecked);
            checkBoxTaggedPath2Counts = CreateCheckBox("Path 2 Counts", checkBoxTaggedPathCounts2_Checked, checkBoxTaggedPathCounts2_Unchecked);
            checkBoxTaggedPath3Counts = CreateCheckBox("Path 3 Counts", checkBoxTaggedPathCounts3_Checked, checkBoxTaggedPathCounts3_Unchecked);
            checkBoxTaggedPath4Counts = CreateCheckBox("Path 4 Counts", checkBoxTaggedPathCounts4_Checked, checkBoxTaggedPathCounts4_Unchecked);
            checkBoxTaggedPath5Counts = CreateCheckBox("Path 5 Counts", checkBoxTaggedPathCounts5_Checked, checkBoxTaggedPathCounts5_Unchecked);
            checkBoxTaggedPath6Counts = CreateCheckBox("Path 6 Counts", checkBoxTaggedPathCounts6_Checked, checkBoxTaggedPathCounts6_Unchecked);
            checkBoxTaggedPath7Counts = CreateCheckBox("Path 7 Counts", checkBoxTaggedPathCounts7_Checked, checkBoxTaggedPathCounts7_Unchecked);
            checkBoxTaggedPath0Move = CreateCheckBox("Path 0 Move", checkBoxTaggedPathMove0_Checked, checkBoxTaggedPathMove0_Unchecked);
            checkBoxTaggedPath1Move = CreateCheckBox("Path 1 Move", checkBoxTaggedPathMove1_Checked, checkBoxTaggedPathMove1_Unchecked);
            checkBoxTaggedPath2Move = CreateCheckBox("Path 2 Move", checkBoxTaggedPathMove2_Checked, checkBoxTaggedPathMove2_Unchecked);
            checkBoxTaggedPath3Move = CreateCheckBox("Path 3 Move", checkBoxTaggedPathMove3_Checked, checkBoxTaggedPathMove3_Unchecked);
            checkBoxTaggedPath4Move = CreateCheckBox("Path 4 Move", checkBoxTaggedPathMove4_Checked, checkBoxTaggedPathMove4_Unchecked);
            checkBoxTaggedPath5Move = CreateCheckBox("Path 5 Move", checkBoxTaggedPathMove5_Checked, checkBoxTaggedPathMove5_Unchecked);
            checkBoxTaggedPath6Move = CreateCheckBox("Path 6 Move", checkBoxTaggedPathMove6_Checked, checkBoxTaggedPathMove6_Unchecked);
            checkBoxTaggedPath7Move = CreateCheckBox("Path 7 Move", checkBoxTaggedPathMove7_Checked, checkBoxTaggedPathMove7_Unchecked);
            // The tagged Status box is made with new and has no handlers, like the shown Status
            // box.
            checkBoxTaggedStatus = new CheckBox { Content = "Status" };

            // Everything goes into one wrap panel in this order: buttons, Show, Show
            // (engineering), then Tag and Tag (engineering). The caption labels are ordinary
            // children, so they do not force line breaks, and where rows break depends on the
            // window width.
            AddGroup(page, groupBoxDisplay,
                labelKalman, buttonNVWrite, buttonTagAll, buttonUntagAll, buttonShowAll, buttonHideAll, buttonShowDefault,
                labelParamEnabled,
                checkBoxWindSpeed, checkBoxWindSpeed2D, checkBoxWindDirectionTheta, checkBoxWindDirectionPhi,
                checkBoxUAxis, checkBoxVAxis, checkBoxWAxis,
                checkBoxSonicTemp, checkBoxSpeedofSound, checkBoxRHTempSensor, checkBoxRHSensor,
                checkBoxHumidity, checkBoxDewPoint, checkBoxPressureTemp, checkBoxPressureSensor, checkBoxAirDensity,
                checkBoxLevelX, checkBoxLevelY, checkBoxLevelZ, checkBoxPitch, checkBoxRoll,
                checkBoxMagneticT, checkBoxMagneticX, checkBoxMagneticY, checkBoxMagneticZ,
                checkBoxHeading, checkBoxTrueHeading,
                labelParamEnabled2, checkBoxSpeedofSoundPathA, checkBoxSpeedofSoundPathB, checkBoxSpeedofSoundPathC, checkBoxSpeedofSoundPathD,
                checkBoxAirSpeedPathA, checkBoxAirSpeedPathB, checkBoxAirSpeedPathC, checkBoxAirSpeedPathD,
                checkBoxPath0Counts, checkBoxPath1Counts, checkBoxPath2Counts, checkBoxPath3Counts,
                checkBoxPath4Counts, checkBoxPath5Counts, checkBoxPath6Counts, checkBoxPath7Counts,
                checkBoxPath0Move, checkBoxPath1Move, checkBoxPath2Move, checkBoxPath3Move,
                checkBoxPath4Move, checkBoxPath5Move, checkBoxPath6Move, checkBoxPath7Move,
                checkBoxStatus, checkBoxKalman,
                labelTagEnabled, checkBoxTaggedWindSpeed, checkBoxTaggedWindSpeed2D, checkBoxTaggedWindDirectionTheta, checkBoxTaggedWindDirectionPhi,
                checkBoxTaggedUAxis, checkBoxTaggedVAxis, checkBoxTaggedWAxis,
                checkBoxTaggedSonicTemp, checkBoxTaggedSpeedofSound, checkBoxTaggedRHTempSensor, checkBoxTaggedRHSensor,
                checkBoxTaggedHumidity, checkBoxTaggedDewPoint, checkBoxTaggedPressureTemp, checkBoxTaggedPressureSensor, checkBoxTaggedAirDensity,
                checkBoxTaggedLevelX, checkBoxTaggedLevelY, checkBoxTaggedLevelZ, checkBoxTaggedPitch, checkBoxTaggedRoll,
                checkBoxTaggedMagneticT, checkBoxTaggedMagneticX, checkBoxTaggedMagneticY, checkBoxTaggedMagneticZ,
                checkBoxTaggedHeading, checkBoxTaggedTrueHeading,
                labelTagEnabled2, checkBoxTaggedSpeedofSoundPathA, checkBoxTaggedSpeedofSoundPathB, checkBoxTaggedSpeedofSoundPathC, checkBoxTaggedSpeedofSoundPathD,
                checkBoxTaggedAirSpeedPathA, checkBoxTaggedAirSpeedPathB, checkBoxTaggedAirSpeedPathC, checkBoxTaggedAirSpeedPathD,
                checkBoxTaggedPath0Counts, checkBoxTaggedPath1Counts, checkBoxTaggedPath2Counts, checkBoxTaggedPath3Counts,
                checkBoxTaggedPath4Counts, checkBoxTaggedPath5Counts, checkBoxTaggedPath6Counts, checkBoxTaggedPath7Counts,
                checkBoxTaggedPath0Move, checkBoxTaggedPath1Move, checkBoxTaggedPath2Move, checkBoxTaggedPath3Move,
                checkBoxTaggedPath4Move, checkBoxTaggedPath5Move, checkBoxTaggedPath6Move, checkBoxTaggedPath7Move,
                checkBoxTaggedStatus);
        }

        /// <summary>
        /// Adds its tab directly rather than through AddTab, so this page has no wrap panel and no
        /// scroll viewer. Its position, second, comes from the call order in InitializeComponent.
        /// </summary>
        private void BuildTerminalTab()
        {
            TerminalTabItem = new TabItem { Header = "Terminal" };
            // An empty grid is the whole tab content, so a child of it can fill the tab.
            RebexTerminalControl = new Grid();
            TerminalTabItem.Content = RebexTerminalControl;
            TriSonicaTabControl.Items.Add(TerminalTabItem);
        }

        /// <summary>
        /// Builds a non-scrolling page: one chart with two series, four gauges with captions, error
        /// limit and direction mute lists, a Clear button, and the dial temperature bounds.
        /// </summary>
        private void BuildWindSpeedTab()
        {
            WindSpeedTabItem = new TabItem { Header = "Wind Speed" };
            Panel page = AddTab(WindSpeedTabItem);

            // One chart area gives a 1000 by 450 chart, with line series "S" and "S2D" both on
            // area "Area0".
            WindSpeedChart = CreateChart(1, "S", "S2D");
            WindSpeedFormHost = new WindowsFormsHost();
            // The WinForms chart becomes the host's child, and the host is the element added to
            // the WPF page.
            WindSpeedFormHost.Child = WindSpeedChart;

            WindDirectionGauge = new CircularGaugeControl();
            VertWindDirectionGauge = new CircularGaugeControl();
            SonicTemperatureGauge = new CircularGaugeControl();
            HumidityGauge = new CircularGaugeControl();
            // The wind direction gauge reads up to 360, and the vertical direction gauge is set to
            // run from -90 to 90.
            WindDirectionGauge.MaxValue = 360.0;
            VertWindDirectionGauge.MinValue = -90.0;
            VertWindDirectionGauge.MaxValue = 90.0;

            // The handler is attached before AddChoices selects index 0, so
            // comboBoxErrorLimit_SelectionChanged runs here, while this tab is half built and the
            // later tabs do not exist yet.
            comboBoxErrorLimit = CreateComboBox(comboBoxErrorLimit_SelectionChanged);
            AddChoices(comboBoxErrorLimit, 0, ErrorLimitChoices);
            labelErrorIndiatorLimit = new Label { Content = "Error Limit" };
            comboBoxWindDirMute = CreateComboBox(comboBoxWindDirMute_SelectionChanged);
            // Four mute choices. Index 0, "Off", is selected at once, which runs
            // comboBoxWindDirMute_SelectionChanged during construction.
            AddChoices(comboBoxWindDirMute, 0, "Off", "0.2 m/s", "0.5 m/s", "1.0 m/s");
            labelWindDirMute = new Label { Content = "Direction Mute" };
            // Shares buttonClearGraph_Click with the Clear buttons on the Wind Speed Graph and
            // Wind Vectors tabs.
            buttonClearGraph = CreateButton("Clear", buttonClearGraph_Click);

            WindDirectionGaugeLabel = new Label { Content = "Wind Direction" };
            VerticalWindDirectionGaugeLabel = new Label { Content = "Vertical Direction" };
            TemperatureGaugeLabel = new Label { Content = "Temperature" };
            HumidityGaugeLabel = new Label { Content = "Humidity" };

            labelHighTemp = new Label { Content = "High Temp" };
            labelLowTemp = new Label { Content = "Low Temp" };
            // The high and low temperature boxes each have their own change handler and input
            // filter, and both start empty.
            textBoxDialHighTemp = CreateTextBox(textBoxHighTemp_TextChanged, textBoxHighTemp_PreviewTextInput);
            textBoxDialLowTemp = CreateTextBox(textBoxLowTemp_TextChanged, textBoxLowTemp_PreviewTextInput);

            // Adds everything to the page's wrap panel in this order: the chart host first, each
            // gauge caption just before its gauge, then the controls.
            AddChildren(page,
                WindSpeedFormHost,
                WindDirectionGaugeLabel, WindDirectionGauge, VerticalWindDirectionGaugeLabel, VertWindDirectionGauge,
                TemperatureGaugeLabel, SonicTemperatureGauge, HumidityGaugeLabel, HumidityGauge,
                labelErrorIndiatorLimit, comboBoxErrorLimit, labelWindDirMute, comboBoxWindDirMute, buttonClearGraph,
                labelHighTemp, textBoxDialHighTemp, labelLowTemp, textBoxDialLowTemp);
        }

        /// <summary>
        /// Builds the multi-area chart page: one chart with four areas, plus an error limit list
        /// and a Clear button.
        /// </summary>
        private void BuildWindSpeedGraphTab()
        {
            WindSpeedGraphTabItem = new TabItem { Header = "Wind Speed Graph" };
            Panel page = AddTab(WindSpeedGraphTabItem);

            // Four areas make the chart 1000 by 650. The six series are created at indices 0 to 5
            // in the order given, all on "Area0" at first.
            WindGraph = CreateChart(4, "S", "S2D", "DTheta", "DPhi", "T", "Humidity");
            // Index 2, "DTheta", moves to the second area. The next line moves index 3, "DPhi", to
            // the third area.
            WindGraph.Series[2].ChartArea = WindGraph.ChartAreas[1].Name;
            WindGraph.Series[3].ChartArea = WindGraph.ChartAreas[2].Name;
            // Indices 4, "T", and 5, "Humidity", share the fourth area. "S" and "S2D" stay on the
            // first area.
            WindGraph.Series[4].ChartArea = WindGraph.ChartAreas[3].Name;
            WindGraph.Series[5].ChartArea = WindGraph.ChartAreas[3].Name;
            // Humidity is plotted against the fourth area's secondary Y axis, so it keeps its own
            // scale beside temperature.
            WindGraph.Series[5].YAxisType = Charting.AxisType.Secondary;
            WindGraphFormHost = new WindowsFormsHost();
            WindGraphFormHost.Child = WindGraph;

            // Like the Wind Speed tab's list, it gets its handler before its items, so selecting
            // index 0 ("None") runs the handler during construction.
            comboBoxWSGErrorLimit = CreateComboBox(comboBoxWSGErrorLimit_SelectionChanged);
            AddChoices(comboBoxWSGErrorLimit, 0, ErrorLimitChoices);
            labelWSGErrorIndiatorLimit = new Label { Content = "Error Limit" };
            buttonWSGClearGraph = CreateButton("Clear", buttonClearGraph_Click);

            AddChildren(page, WindGraphFormHost, labelWSGErrorIndiatorLimit, comboBoxWSGErrorLimit, buttonWSGClearGraph);
        }

        /// <summary>
        /// Builds the Wind Vectors page: one chart with U, V and W series, an error limit list, a
        /// Clear button, and one check box per series.
        /// </summary>
        private void BuildWindVectorsTab()
        {
            WindVectorsTabItem = new TabItem { Header = "Wind Vectors" };
            Panel page = AddTab(WindVectorsTabItem);

            // Single-area chart, 1000 by 450, with series "U", "V" and "W" at indices 0 to 2.
            WindVectorChart = CreateChart(1, "U", "V", "W");
            WindVectorFormHost = new WindowsFormsHost();
            WindVectorFormHost.Child = WindVectorChart;

            comboBoxVectorErrorLimit = CreateComboBox(comboBoxVectorErrorLimit_SelectionChanged);
            AddChoices(comboBoxVectorErrorLimit, 0, ErrorLimitChoices);
            labelVectorErrorIndicator = new Label { Content = "Error Limit" };
            buttonVectorClearGraph = CreateButton("Clear", buttonClearGraph_Click);

            // Created checked, so checkBoxGraphU_Checked runs inside CreateCheckBox, before the
            // result is stored in checkBoxGraphU. During that call the field is still null, and
            // the new box can be reached only through the handler's sender. The same applies to V
            // and W.
            checkBoxGraphU = CreateCheckBox("U", checkBoxGraphU_Checked, checkBoxGraphU_Unchecked, true);
            checkBoxGraphV = CreateCheckBox("V", checkBoxGraphV_Checked, checkBoxGraphV_Unchecked, true);
            checkBoxGraphW = CreateCheckBox("W", checkBoxGraphW_Checked, checkBoxGraphW_Unchecked, true);

            AddChildren(page,
                WindVectorFormHost, labelVectorErrorIndicator, comboBoxVectorErrorLimit, buttonVectorClearGraph,
                checkBoxGraphU, checkBoxGraphV, checkBoxGraphW);
        }

        /// <summary>
        /// Builds the Raw Signals page: an eight-series chart, a Download button, a visibility box
        /// per signal, and Copy and Save buttons.
        /// </summary>
        private void BuildRawSignalsTab()
        {
            RawSignalsTabItem = new TabItem { Header = "Raw Signals" };
            Panel page = AddTab(RawSignalsTabItem);

            // Series "Signal 0" to "Signal 7" take indices 0 to 7 on one area of a 1000 by 450
            // chart.
            RawSignalChart = CreateChart(1, "Signal 0", "Signal 1", "Signal 2", "Signal 3", "Signal 4", "Signal 5", "Signal 6", "Signal 7");
            RawSignalsFormHost = new WindowsFormsHost();
            RawSignalsFormHost.Child = RawSignalChart;

            buttonRawSignalDownload = CreateButton("Download", buttonRawSignalDownload_Click);

            // All eight boxes start checked, so each box's Checked handler runs once while it is
            // created, before its field is assigned.
            checkBoxRawSignal0 = CreateCheckBox("0", checkBoxRawSignal0_Checked, checkBoxRawSignal0_Unchecked, true);
            checkBoxRawSignal1 = CreateCheckBox("1", checkBoxRawSignal1_Checked, checkBoxRawSignal1_Unchecked, true);
            checkBoxRawSignal2 = CreateCheckBox("2", checkBoxRawSignal2_Checked, checkBoxRawSignal2_Unchecked, true);
            checkBoxRawSignal3 = CreateCheckBox("3", checkBoxRawSignal3_Checked, checkBoxRawSignal3_Unchecked, true);
            checkBoxRawSignal4 = CreateCheckBox("4", checkBoxRawSignal4_Checked, checkBoxRawSignal4_Unchecked, true);
            checkBoxRawSignal5 = CreateCheckBox("5", checkBoxRawSignal5_Checked, checkBoxRawSignal5_Unchecked, true);
            checkBoxRawSignal6 = CreateCheckBox("6", checkBoxRawSignal6_Checked, checkBoxRawSignal6_Unchecked, true);
            checkBoxRawSignal7 = CreateCheckBox("7", checkBoxRawSignal7_Checked, checkBoxRawSignal7_Unchecked, true);

            labelRawSignals = new Label { Content = "Signals:" };
            buttonRawSignalCopy = CreateButton("Copy", buttonRawSignalCopy_Click);
            buttonRawSignalSave = CreateButton("Save...", buttonRawSignalSave_Click);

            AddChildren(page,
                RawSignalsFormHost, buttonRawSignalDownload, labelRawSignals,
                checkBoxRawSignal0, checkBoxRawSignal1, checkBoxRawSignal2, checkBoxRawSignal3,
                checkBoxRawSignal4, checkBoxRawSignal5, checkBoxRawSignal6, checkBoxRawSignal7,
                buttonRawSignalCopy, buttonRawSignalSave);
        }

        /// <summary>
        /// Builds the Filtered Signals page. It is laid out like Raw Signals but adds a second row
        /// of boxes for the envelope series.
        /// </summary>
        private void BuildFilteredSignalsTab()
        {
            FilteredSignalsTabItem = new TabItem { Header = "Filtered Signals" };
            Panel page = AddTab(FilteredSignalsTabItem);

            // Sixteen series on one area. "Signal 0" to "Signal 7" take indices 0 to 7, and
            // "Envelope 0" to "Envelope 7" take indices 8 to 15.
            FilteredSignalChart = CreateChart(1,
                "Signal 0", "Signal 1", "Signal 2", "Signal 3", "Signal 4", "Signal 5", "Signal 6", "Signal 7",
                "Envelope 0", "Envelope 1", "Envelope 2", "Envelope 3", "Envelope 4", "Envelope 5", "Envelope 6", "Envelope 7");
            FilteredSignalsFormHost = new WindowsFormsHost();
            FilteredSignalsFormHost.Child = FilteredSignalChart;

            buttonSignalDownload = CreateButton("Download", buttonSignalDownload_Click);

            // The signal boxes start checked, so their Checked handlers run during construction,
            // before the fields are assigned.
            checkBoxSignal0 = CreateCheckBox("0", checkBoxSignal0_Checked, checkBoxSignal0_Unchecked, true);
            checkBoxSignal1 = CreateCheckBox("1", checkBoxSignal1_Checked, checkBoxSignal1_Unchecked, true);
            checkBoxSignal2 = CreateCheckBox("2", checkBoxSignal2_Checked, checkBoxSignal2_Unchecked, true);
            checkBoxSignal3 = CreateCheckBox("3", checkBoxSignal3_Checked, checkBoxSignal3_Unchecked, true);
            checkBoxSignal4 = CreateCheckBox("4", checkBoxSignal4_Checked, checkBoxSignal4_Unchecked, true);
            checkBoxSignal5 = CreateCheckBox("5", checkBoxSignal5_Checked, checkBoxSignal5_Unchecked, true);
            checkBoxSignal6 = CreateCheckBox("6", checkBoxSignal6_Checked, checkBoxSignal6_Unchecked, true);
            checkBoxSignal7 = CreateCheckBox("7", checkBoxSignal7_Checked, checkBoxSignal7_Unchecked, true);
            labelSignals = new Label { Content = "Signals:" };

            // The envelope boxes also start checked, with the same construction-time handler
            // calls.
            checkBoxEnvelope0 = CreateCheckBox("0", checkBoxEnvelope0_Checked, checkBoxEnvelope0_Unchecked, true);
            checkBoxEnvelope1 = CreateCheckBox("1", checkBoxEnvelope1_Checked, checkBoxEnvelope1_Unchecked, true);
            checkBoxEnvelope2 = CreateCheckBox("2", checkBoxEnvelope2_Checked, checkBoxEnvelope2_Unchecked, true);
            checkBoxEnvelope3 = CreateCheckBox("3", checkBoxEnvelope3_Checked, checkBoxEnvelope3_Unchecked, true);
            checkBoxEnvelope4 = CreateCheckBox("4", checkBoxEnvelope4_Checked, checkBoxEnvelope4_Unchecked, true);
            checkBoxEnvelope5 = CreateCheckBox("5", checkBoxEnvelope5_Checked, checkBoxEnvelope5_Unchecked, true);
            checkBoxEnvelope6 = CreateCheckBox("6", checkBoxEnvelope6_Checked, checkBoxEnvelope6_Unchecked, true);
            checkBoxEnvelope7 = CreateCheckBox("7", checkBoxEnvelope7_Checked, checkBoxEnvelope7_Unchecked, true);
            labelEnvelopes = new Label { Content = "Envelopes:" };

            buttonSignalCopy = CreateButton("Copy", buttonSignalCopy_Click);
            buttonSignalSave = CreateButton("Save...", buttonSignalSave_Click);

            AddChildren(page,
                FilteredSignalsFormHost, buttonSignalDownload, labelSignals,
                checkBoxSignal0, checkBoxSignal1, checkBoxSignal2, checkBoxSignal3,
                checkBoxSignal4, checkBoxSignal5, checkBoxSignal6, checkBoxSignal7,
                labelEnvelopes,
                checkBoxEnvelope0, checkBoxEnvelope1, checkBoxEnvelope2, checkBoxEnvelope3,
                checkBoxEnvelope4, checkBoxEnvelope5, checkBoxEnvelope6, checkBoxEnvelope7,
                buttonSignalCopy, buttonSignalSave);
        }

        /// <summary>
        /// Builds the second scrollable page, the last tab added. It holds calibration, gains, mode
        /// and configure buttons, sample rate, firmware version and serial number, movement and
        /// progress, and protocol lock.
        /// </summary>
        private void BuildFactoryCommandsTab()
        {
            FactoryCommandsTabItem = new TabItem { Header = "Factory Commands" };
            // true wraps the page in a vertical scroll viewer, as on the Settings tab.
            Panel page = AddTab(FactoryCommandsTabItem, true);

            // Calibration
            groupBoxCalibrate = new GroupBox { Header = "Calibration" };
            labelCalTemp = new Label { Content = "Temperature (C)" };
            labelCalRH = new Label { Content = "Humidity (%RH)" };
            textBoxCalTemp = CreateTextBox(textBoxCalTemp_TextChanged, textBoxCalTemp_PreviewTextInput);
            textBoxCalRH = CreateTextBox(textBoxCalRH_TextChanged, textBoxCalRH_PreviewTextInput);
            // Shares its click handler with the Settings tab's Calibrate button. Edge calibration
            // has a handler of its own.
            buttonCalibrate = CreateButton("Calibrate", buttonCalibrate_Click);
            buttonEdgeCal = CreateButton("Edge Calibration", buttonEdgeCal_Click);
            AddGroup(page, groupBoxCalibrate,
                labelCalTemp, textBoxCalTemp, labelCalRH, textBoxCalRH, buttonCalibrate, buttonEdgeCal);

            // Gains
            groupBoxGain = new GroupBox { Header = "Receive Gains" };
            labelGain0 = new Label { Content = "Path 0" };
            labelGain1 = new Label { Content = "Path 1" };
            labelGain2 = new Label { Content = "Path 2" };
            labelGain3 = new Label { Content = "Path 3" };
            labelGain4 = new Label { Content = "Path 4" };
            labelGain5 = new Label { Content = "Path 5" };
            labelGain6 = new Label { Content = "Path 6" };
            labelGain7 = new Label { Content = "Path 7" };
            // Each gain box has its own TextChanged handler but no PreviewTextInput filter,
            // because the second CreateTextBox argument is left null.
            textBoxGain0 = CreateTextBox(textBoxGain0_TextChanged);
            textBoxGain1 = CreateTextBox(textBoxGain1_TextChanged);
            textBoxGain2 = CreateTextBox(textBoxGain2_TextChanged);
            textBoxGain3 = CreateTextBox(textBoxGain3_TextChanged);
            textBoxGain4 = CreateTextBox(textBoxGain4_TextChanged);
            textBoxGain5 = CreateTextBox(textBoxGain5_TextChanged);
            textBoxGain6 = CreateTextBox(textBoxGain6_TextChanged);
            textBoxGain7 = CreateTextBox(textBoxGain7_TextChanged);
            AddGroup(page, groupBoxGain,
                labelGain0, textBoxGain0, labelGain1, textBoxGain1, labelGain2, textBoxGain2, labelGain3, textBoxGain3,
                labelGain4, textBoxGain4, labelGain5, textBoxGain5, labelGain6, textBoxGain6, labelGain7, textBoxGain7);

            // Modes and configurations
            buttonUserMode = CreateButton("User Mode", buttonUserMode_Click);
            buttonFactoryMode = CreateButton("Factory Mode", buttonFactoryMode_Click);
            buttonEngMode = CreateButton("Engineering Mode", buttonEngMode_Click);
            buttonNVClear = CreateButton("Clear Flash", buttonNVClear_Click);
            buttonExit = CreateButton("Exit Menu", buttonExit_Click);
            buttonConfigMini = CreateButton("Configure Mini", buttonConfigMini_Click);
            buttonConfigMiniWS = CreateButton("Configure Mini Weather Station", buttonConfigMiniWS_Click);
            buttonConfigTriSonica = CreateButton("Configure TriSonica", buttonConfigTriSonica_Click);
            AddChildren(page,
                buttonUserMode, buttonFactoryMode, buttonEngMode, buttonNVClear, buttonExit,
                buttonConfigMini, buttonConfigMiniWS, buttonConfigTriSonica);

            // Sample rate and averaging
            groupBoxSampleRate = new GroupBox { Header = "Sample Rate and Averaging" };
            // The sample rate and average size boxes each get a change handler and an input
            // filter. The output rate box below gets neither.
            textBoxSampleRate = CreateTextBox(textBoxSampleRate_TextChanged, textBoxSampleRate_PreviewTextInput);
            labelSampleRate = new Label { Content = "Sample Rate" };
            labelSampleRateHz = new Label { Content = "Hz" };
            textBoxAverageSize = CreateTextBox(textBoxAverageSize_TextChanged, textBoxAverageSize_PreviewTextInput);
            labelAverageSize = new Label { Content = "Average Size" };
            textBoxDataOutputRate = new TextBox();
            labelDataOutputRate = new Label { Content = "Output Rate" };
            labelDataOutputRateHz = new Label { Content = "Hz" };
            buttonUpdateSampleRateAverageSize = CreateButton("Update", buttonUpdateSampleRateAverageSize_Click);
            AddGroup(page, groupBoxSampleRate,
                labelSampleRate, textBoxSampleRate, labelSampleRateHz,
                labelAverageSize, textBoxAverageSize,
                labelDataOutputRate, textBoxDataOutputRate, labelDataOutputRateHz,
                buttonUpdateSampleRateAverageSize);

            // Firmware version and serial number
            groupBoxFWSN = new GroupBox { Header = "Firmware Version and Serial Number" };
            // The firmware value label starts with no content, and the serial number box starts
            // empty.
            buttonFWSNLoad = CreateButton("Read Version and Serial Number", buttonFWSNLoad_Click);
            labelFWVersionText = new Label { Content = "Firmware Version:" };
            labelFWVersion = new Label();
            labelSerialNumber = new Label { Content = "Serial Number:" };
            textBoxSerialNumber = new TextBox();
            buttonWriteSN = CreateButton("Write Serial Number", buttonWriteSN_Click);
            AddGroup(page, groupBoxFWSN,
                buttonFWSNLoad, labelFWVersionText, labelFWVersion, labelSerialNumber, textBoxSerialNumber, buttonWriteSN);

            // Movement and progress
            labelMovementBox = new Label { Content = "Move Value:" };
            // Created with no items or handlers, and added to the page after its caption label.
            comboBoxMoveValue = new ComboBox();
            progressBarConfig = new ProgressBar();
            labelProgressTitle = new Label();
            labelProgressState = new Label();
            // The progress title label is added before the bar and the state label after it, so
            // the three sit in that order where the page wraps.
            AddChildren(page, labelMovementBox, comboBoxMoveValue, labelProgressTitle, progressBarConfig, labelProgressState);

            // Protocol lock
            ProtocolLockGroup = new GroupBox { Header = "Protocol Lock" };
            UnlockRB = new RadioButton { Content = "Unlocked" };
            EIA_232RB = new RadioButton { Content = "EIA-232" };
            EIA_422RB = new RadioButton { Content = "EIA-422" };
            EIA_485RB = new RadioButton { Content = "EIA-485" };
            // The four buttons share this group's inner wrap panel, which makes them one mutually
            // exclusive set under WPF's default grouping.
            AddGroup(page, ProtocolLockGroup, UnlockRB, EIA_232RB, EIA_422RB, EIA_485RB);
        }

        #endregion

        #region Layout helpers

        // A page lays its controls out left to right, wrapping; a long page without charts scrolls
        private Panel AddTab(TabItem tabItem, bool scrollable = false)
        {
            // The WrapPanel's default horizontal orientation fills rows left to right and starts a
            // new row when the next child does not fit.
            WrapPanel page = new WrapPanel();
            tabItem.Content = page;
            if (scrollable)
            {
                ScrollViewer scrollViewer = new ScrollViewer();
                // Disabling the horizontal bar gives the wrap panel the viewport width to measure
                // against, so it wraps into rows instead of growing into one wide row.
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                // Auto shows the vertical bar only when the wrapped rows are taller than the tab.
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                scrollViewer.Content = page;
                tabItem.Content = scrollViewer;
            }
            // Appending here is what puts the tab in position, so tabs appear in the order their
            // builders are called.
            TriSonicaTabControl.Items.Add(tabItem);
            // Returns the wrap panel even when a scroll viewer is the tab content, so callers
            // always add to the panel.
            return page;
        }

        /// <summary>
        /// Puts the children in a wrap panel inside the group box, then adds the group to the
        /// parent. The group itself also gets AddChildren's margin and centring.
        /// </summary>
        private static void AddGroup(Panel parent, GroupBox group, params UIElement[] children)
        {
            WrapPanel content = new WrapPanel();
            AddChildren(content, children);
            group.Content = content;
            AddChildren(parent, group);
        }

        /// <summary>
        /// Every child is cast to FrameworkElement, so passing a UIElement that is not a
        /// FrameworkElement throws InvalidCastException.
        /// </summary>
        private static void AddChildren(Panel parent, params UIElement[] children)
        {
            foreach (UIElement child in children)
            {
                FrameworkElement element = (FrameworkElement)child;
                // Each child gets a uniform 3-pixel margin and is centred vertically within its
                // wrapped row, so controls of different heights line up.
                element.Margin = new Thickness(3);
                element.VerticalAlignment = VerticalAlignment.Center;
                // Text boxes, combo boxes and progress bars have little natural width when empty,
                // so they get a 100-pixel minimum. Labels, buttons and check boxes size to their
                // content.
                if (child is TextBox || child is ComboBox || child is ProgressBar)
                {
                    element.MinWidth = 100;
                }
                // Children are appended, so their order on screen follows the argument order.
                parent.Children.Add(child);
            }
        }

        /// <summary>
        /// Shared by the three error limit lists on the Wind Speed, Wind Speed Graph and Wind
        /// Vectors tabs. Index 0, "None", is the initial selection on each.
        /// </summary>
        private static readonly string[] ErrorLimitChoices = { "None", "0", "+/- 1", "+/- 10" };

        /// <summary>
        /// Appends the choices to any existing items, then sets the selection. Calling it twice on
        /// one combo leaves the choices listed twice.
        /// </summary>
        private static void AddChoices(ComboBox comboBox, int selectedIndex, params string[] choices)
        {
            foreach (string choice in choices)
            {
                comboBox.Items.Add(choice);
            }
            // Moving from no selection (-1) to selectedIndex raises SelectionChanged, so an
            // already attached handler runs now. With index 4 on the five baud rates, for example,
            // the selection becomes "115200".
            comboBox.SelectedIndex = selectedIndex;
        }

        // A line chart with its chart areas and series, big enough to be seen in its host
        private static Charting.Chart CreateChart(int areaCount, params string[] seriesNames)
        {
            // Examples: CreateChart(1, "U", "V", "W") gives a 1000 by 450 chart, and
            // CreateChart(4, …) gives 1000 by 650.
            Charting.Chart chart = new Charting.Chart();
            // A wrap panel does not stretch its children, so this fixed pixel size is what the
            // chart's host is laid out from. Multi-area charts get the taller size to leave room
            // for each area.
            chart.Size = new System.Drawing.Size(1000, areaCount == 1 ? 450 : 650);
            for (int i = 0; i < areaCount; i++)
            {
                // Areas are named "Area0", "Area1" and so on, and callers move series by reading
                // ChartAreas[i].Name.
                chart.ChartAreas.Add(new Charting.ChartArea("Area" + i));
            }
            foreach (string name in seriesNames)
            {
                Charting.Series series = new Charting.Series(name);
                series.ChartType = Charting.SeriesChartType.Line;
                // Every series starts on the first area. A caller that wants a series elsewhere
                // must set its ChartArea after this returns, as the Wind Speed Graph builder does.
                series.ChartArea = chart.ChartAreas[0].Name;
                chart.Series.Add(series);
            }
            // A single legend lists every series in the chart, whatever area each series is on.
            chart.Legends.Add(new Charting.Legend());
            return chart;
        }

        /// <summary>
        /// Attaches the click handler before returning, so the button is fully wired when the
        /// builder stores it.
        /// </summary>
        private static Button CreateButton(string caption, RoutedEventHandler click)
        {
            Button button = new Button();
            button.Content = caption;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Attaches both handlers before setting IsChecked, so the initial state is reported to
        /// them. For example, isChecked true raises Checked before this method returns, while
        /// isChecked false on a new box changes nothing and raises no event.
        /// </summary>
        private static CheckBox CreateCheckBox(string caption, RoutedEventHandler onChecked, RoutedEventHandler onUnchecked, bool isChecked = false)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Content = caption;
            checkBox.Checked += onChecked;
            checkBox.Unchecked += onUnchecked;
            // The returned box is stored in its field only after this line has run and any Checked
            // handler has finished.
            checkBox.IsChecked = isChecked;
            return checkBox;
        }

        /// <summary>
        /// Only the handler is attached, so no SelectionChanged fires until items are added and a
        /// selection is set, as AddChoices does.
        /// </summary>
        private static ComboBox CreateComboBox(SelectionChangedEventHandler selectionChanged)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.SelectionChanged += selectionChanged;
            return comboBox;
        }

        /// <summary>
        /// PreviewTextInput is attached only when given, for boxes whose typed characters are
        /// filtered. TextChanged is always attached and does not fire here, because the text starts
        /// empty.
        /// </summary>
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
