/*
 * Reads the device's settings reply and loads it into the window's controls and shared state.
 * UpdateTriSonicaSettings sends the settings command and drops everything up to the first '{'. It
 * then walks the reply line by line: header lines switch a section variable, and every line is
 * handed to that section's processor (display, distance, gain, offset, probe or trigger). The
 * processors write to MainWindow checkboxes and textboxes, to SonicData Present flags, and to four
 * sensor-present fields. Once parsing ends, those fields enable or disable and clear whole
 * checkbox groups, and SettingCommandActive stays set from the start of the exchange until just
 * before the final version request.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Trisonica
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>


    public partial class MainWindow
    {
        // gets the display settings for each datatype and if it's tagged and sets the display accordingly
        private void processDisplaySettings(string[] Token, int EnablePos, int TaggedPos)
        {
            // Token[0] names the data item, and most items match both a short code and a longer
            // label, so either spelling selects the same controls; Pitch, Roll and Status match
            // one name only, and a name not listed changes nothing.
            switch (Token[0])
            {
                case "S":
                case "Wind Speed":
                case "Wind Speed 3D":
                    // Wind speed is the only item that goes through setDisplayCheckBoxes, passing
                    // the same positions and its two checkboxes; every other item below sets its
                    // controls inline.
                    setDisplayCheckBoxes(Token, EnablePos, TaggedPos, checkBoxWindSpeed, checkBoxTaggedWindSpeed);
                    break;
                // The 2D wind speed is handled inline and, unlike the others, also stores its
                // tagged state in SonicData.
                case "S2D":
                case "Wind Speed 2D":
                    // Contains("1") counts any enable field that holds the character 1 as set, so
                    // "1" and "10" both check the box, while "0" or an empty field clears it.
                    checkBoxWindSpeed2D.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedWindSpeed2D.IsChecked = Token[TaggedPos].Contains("1");
                    // A TaggedPos of 0 is the pre-1.2 setting, and Token[0] is always the item
                    // name, so 0 can only mean there is no tag field; the tagged checkbox then
                    // keeps its earlier state.
                    SonicData.S2D.Present = Token[EnablePos].Contains("1");
                    // Tagged is copied from the checkbox rather than the token, so with TaggedPos
                    // 0 it takes whatever the checkbox already held before this call.
                    SonicData.S2D.Tagged = checkBoxTaggedWindSpeed2D.IsChecked.Value;
                    break;
                case "D":
                case "Wind Direction":
                case "Horiz Wind Direction":
                    checkBoxWindDirectionTheta.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedWindDirectionTheta.IsChecked = Token[TaggedPos].Contains("1");
                    // The SonicData Present flag is read from the same enable field as the
                    // checkbox, so the two stay in step for every item that has such a flag.
                    SonicData.DTheta.Present = Token[EnablePos].Contains("1");
                    break;
                case "DV":
                case "Vert Wind Direction":
                    checkBoxWindDirectionPhi.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedWindDirectionPhi.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.DPhi.Present = Token[EnablePos].Contains("1");
                    break;
                case "U":
                case "U Vector":
                    checkBoxUAxis.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedUAxis.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.U.Present = Token[EnablePos].Contains("1");
                    break;
                case "V":
                case "V Vector":
                    checkBoxVAxis.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedVAxis.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.V.Present = Token[EnablePos].Contains("1");
                    break;
                case "W":
                case "W Vector":
                    checkBoxWAxis.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedWAxis.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.W.Present = Token[EnablePos].Contains("1");
                    break;
                case "T":
                case "Sonic Temp":
                    checkBoxSonicTemp.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedSonicTemp.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.T.Present = Token[EnablePos].Contains("1");
                    break;
                case "Cs":
                case "Speed of Sound":
                    checkBoxSpeedofSound.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedSpeedofSound.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.C.Present = Token[EnablePos].Contains("1");
                    break;
                // RH temperature and RH map to TRH_Temp and TRH_Humidity, apart from Humidity and
                // DewPoint below; after parsing, all four are enabled or cleared together by
                // TempRHSensorPresent.
                case "RHTemp":
                case "RH Temp Sensor":
                    checkBoxRHTempSensor.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedRHTempSensor.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.TRH_Temp.Present = Token[EnablePos].Contains("1");
                    break;
                case "RH":
                case "RH Sensor":
                    checkBoxRHSensor.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedRHSensor.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.TRH_Humidity.Present = Token[EnablePos].Contains("1");
                    break;
                case "H":
                case "Humidity":
                    checkBoxHumidity.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedHumidity.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.Humidity.Present = Token[EnablePos].Contains("1");
                    break;
                case "DP":
                case "Dew Point":
                    checkBoxDewPoint.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedDewPoint.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.DewPoint.Present = Token[EnablePos].Contains("1");
                    break;
                // Pressure temp, pressure and air density are the three items later gated by
                // PressureSensorPresent.
                case "PTemp":
                case "Pressure Temp Sensor":
                    checkBoxPressureTemp.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPressureTemp.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.PressureTemp.Present = Token[EnablePos].Contains("1");
                    break;
                case "P":
                case "Pressure Sensor":
                    checkBoxPressureSensor.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPressureSensor.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.Pressure.Present = Token[EnablePos].Contains("1");
                    break;
                case "Density":
                case "Air Density":
                    checkBoxAirDensity.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedAirDensity.IsChecked = Token[TaggedPos].Contains("1");
                    SonicData.AirDensity.Present = Token[EnablePos].Contains("1");
                    break;
                // From here to the end of the switch, the level, pitch, roll, compass, per-path
                // and status items only drive checkboxes; no SonicData flag is written for them.
                case "LevelX":
                case "Level X":
                    checkBoxLevelX.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedLevelX.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "LevelY":
                case "Level Y":
                    checkBoxLevelY.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedLevelY.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "LevelZ":
                case "Level Z":
                    checkBoxLevelZ.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedLevelZ.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Pitch":
                    checkBoxPitch.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPitch.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Roll":
                    checkBoxRoll.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedRoll.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "CTemp":
                case "Compass Temp":
                    checkBoxMagneticT.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedMagneticT.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "MagX":
                case "Compass X":
                    checkBoxMagneticX.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedMagneticX.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "MagY":
                case "Compass Y":
                    checkBoxMagneticY.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedMagneticY.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "MagZ":
                case "Compass Z":
                    checkBoxMagneticZ.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedMagneticZ.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Heading":
                case "Compass Heading":
                    checkBoxHeading.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedHeading.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "CsA":
                case "Speed of Sound Path A":
                    checkBoxSpeedofSoundPathA.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedSpeedofSoundPathA.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "CsB":
                case "Speed of Sound Path B":
                    checkBoxSpeedofSoundPathB.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedSpeedofSoundPathB.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "CsC":
                case "Speed of Sound Path C":
                    checkBoxSpeedofSoundPathC.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedSpeedofSoundPathC.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "CsD":
                case "Speed of Sound Path D":
                    checkBoxSpeedofSoundPathD.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedSpeedofSoundPathD.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "WSA":
                case "Air Speed Path A":
                    checkBoxAirSpeedPathA.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedAirSpeedPathA.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "WSB":
                case "Air Speed Path B":
                    checkBoxAirSpeedPathB.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedAirSpeedPathB.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "WSC":
                case "Air Speed Path C":
                    checkBoxAirSpeedPathC.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedAirSpeedPathC.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "WSD":
                case "Air Speed Path D":
                    checkBoxAirSpeedPathD.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedAirSpeedPathD.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                // Counts and Move cover eight paths, 0 through 7, as gain does below; distance and
                // offset cover four.
                case "Counts0":
                case "Path 0 Counts":
                    checkBoxPath0Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath0Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts1":
                case "Path 1 Counts":
                    checkBoxPath1Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath1Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts2":
                case "Path 2 Counts":
                    checkBoxPath2Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath2Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts3":
                case "Path 3 Counts":
                    checkBoxPath3Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath3Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts4":
                case "Path 4 Counts":
                    checkBoxPath4Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath4Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts5":
                case "Path 5 Counts":
                    checkBoxPath5Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath5Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts6":
                case "Path 6 Counts":
                    checkBoxPath6Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath6Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Counts7":
                case "Path 7 Counts":
                    checkBoxPath7Counts.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath7Counts.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move0":
                case "Path 0 Move":
                    checkBoxPath0Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath0Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move1":
                case "Path 1 Move":
                    checkBoxPath1Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath1Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move2":
                case "Path 2 Move":
                    checkBoxPath2Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath2Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move3":
                case "Path 3 Move":
                    checkBoxPath3Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath3Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move4":
                case "Path 4 Move":
                    checkBoxPath4Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath4Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move5":
                case "Path 5 Move":
                    checkBoxPath5Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath5Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move6":
                case "Path 6 Move":
                    checkBoxPath6Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath6Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Move7":
                case "Path 7 Move":
                    checkBoxPath7Move.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedPath7Move.IsChecked = Token[TaggedPos].Contains("1");
                    break;
                case "Status":
                    checkBoxStatus.IsChecked = Token[EnablePos].Contains("1");
                    if (TaggedPos != 0)
                        checkBoxTaggedStatus.IsChecked = Token[TaggedPos].Contains("1");
                    break;
            }
        }

        // gets the distance settings and loads them in the settings
        private void processDistanceSettings(string[] Token)
        {

            // Token[1] is copied into the textbox as raw text with no parsing. The section's own
            // header line also arrives here with Token[0] "Distance", which matches no case, so
            // Token[1] is never read for it.
            switch (Token[0])
            {
                case "Path0":
                    textBoxDistance0.Text = Token[1];
                    break;
                case "Path1":
                    textBoxDistance1.Text = Token[1];
                    break;
                case "Path2":
                    textBoxDistance2.Text = Token[1];
                    break;
                case "Path3":
                    textBoxDistance3.Text = Token[1];
                    break;
            }
        }

        // gets the gain settings and loads them in the settings
        private void processGainSettings(string[] Token)
        {

            // Gain has eight paths, Path0 through Path7; an unmatched path name is ignored.
            switch (Token[0])
            {
                case "Path0":
                    textBoxGain0.Text = Token[1];
                    break;
                case "Path1":
                    textBoxGain1.Text = Token[1];
                    break;
                case "Path2":
                    textBoxGain2.Text = Token[1];
                    break;
                case "Path3":
                    textBoxGain3.Text = Token[1];
                    break;
                case "Path4":
                    textBoxGain4.Text = Token[1];
                    break;
                case "Path5":
                    textBoxGain5.Text = Token[1];
                    break;
                case "Path6":
                    textBoxGain6.Text = Token[1];
                    break;
                case "Path7":
                    textBoxGain7.Text = Token[1];
                    break;
            }
        }

        // gets the offsets and loads them in the settings area
        private void processOffsetSettings(string[] Token)
        {

            // Same Path0 to Path3 mapping as distance. A matching line with no '=' or '|' would
            // split into Token[0] alone, and reading Token[1] would throw
            // IndexOutOfRangeException.
            switch (Token[0])
            {
                case "Path0":
                    textBoxOffset0.Text = Token[1];
                    break;
                case "Path1":
                    textBoxOffset1.Text = Token[1];
                    break;
                case "Path2":
                    textBoxOffset2.Text = Token[1];
                    break;
                case "Path3":
                    textBoxOffset3.Text = Token[1];
                    break;
            }
        }

        // gets the probe settings and records which sensors are present.
        private void processProbeSettings(string[] Token)
        {

            // Each sensor flag is set true just by its line appearing in the probe section;
            // Token[1] is not checked. The flags are reset to false at the start of every
            // UpdateTriSonicaSettings call, so only lines in the current reply count.
            switch (Token[0])
            {
                // MiniMode and WD540Mode are recognised but change nothing.
                case "MiniMode":
                    break;
                case "WD540Mode":
                    break;
                case "Humidity":
                    TempRHSensorPresent = true;
                    break;
                case "Pressure":
                    PressureSensorPresent = true;
                    break;
                case "Level":
                    LevelSensorPresent = true;
                    break;
                case "Compass":
                    CompassSensorPresent = true;
                    break;
                case "Kalman":
                    // Kalman compares Token[1] with exactly "1", unlike the Contains checks used
                    // for display flags, so a value such as "01" reads as disabled.
                    if (Token[1] == "1") labelKalman.Content = "Kalman Filter Enabled.";
                    else labelKalman.Content = "Kalman Filter Disabled.";
                    break;

            }
        }

        // gets the sample rate and averange size and sets the sample rate, output rates
        private void processTriggerSettings(string[] Token)
        {

            // SampleRate and AverageSize are the only trigger keys that touch controls.
            switch (Token[0])
            {
                case "SampleRate":

                    // Integer division: a Token[1] of 25 gives 1000 / 25 = 40, and 3 gives 333
                    // with the fraction dropped. A value of 0 throws DivideByZeroException and a
                    // non-numeric one throws FormatException; neither is caught here.
                    textBoxSampleRate.Text = (1000 / Convert.ToInt32(Token[1])).ToString();
                    break;

                case "AverageSize":
                    textBoxAverageSize.Text = Token[1];
                    // The output rate reads the sample rate back from its textbox, so SampleRate
                    // has to come before AverageSize in the reply, or the textbox's earlier value
                    // is used. A sample rate of 40 and an average size of 4 give 10; 333 and 2
                    // give 166.5. Because this is double division, an average size of 0 with a
                    // nonzero rate gives infinity rather than an exception.
                    textBoxDataOutputRate.Text = (Convert.ToDouble(textBoxSampleRate.Text) / Convert.ToDouble(textBoxAverageSize.Text)).ToString();
                    // The settings tab shows the same computed rate as the data tab.
                    textBoxSettingsOutputRate.Text = textBoxDataOutputRate.Text;
                    break;

                // RawAverage and the receive-window bounds are recognised but loaded into no
                // control.
                case "RawAverage":
                    break;
                case "RcvWinStart":
                    break;
                case "RcvWinEnd":
                    break;
            }
        }

        // reads the settings information and configures the controls dependent on the settings
        public void UpdateTriSonicaSettings()
        {
            // SettingCommandActive stays true from here until just before the version request at
            // the end. There is no finally block, so if an exception escapes the parse, it stays
            // true.
            SettingCommandActive = true;
           
            // The sensor flags must be cleared first because processProbeSettings only ever sets
            // them true; without the reset, a sensor seen in an earlier read would stay enabled.
            TempRHSensorPresent = false;
            PressureSensorPresent = false;
            LevelSensorPresent = false;
            CompassSensorPresent = false;
            
            // SendCommand returns the whole settings dump as one string, which is parsed below.
            var Response = SendCommand("{settings}", 5000, 5000);
            // Everything up to and including the first '{' is dropped. If the reply has no '{', it
            // is parsed as it stands.
            int i = Response.IndexOf('{');

            // remove the prompt {
            if (i >= 0)
                Response = Response.Remove(0, i + 1);

            // Setup statemachine to parse out each
            SettingsModeEnum SettingsMode = SettingsModeEnum.UnsetSettingsMode;
            // User mode defaults to UserMode and changes only when a Debug or Factory line
            // appears; if both appear, the later one wins.
            TriSonicaUserMode = TriSonicaUserModeEnum.UserMode;

            // Field positions for the enable and tagged flags. They start at Token[2] with no
            // tagged field, and the Version line moves them to Token[4] and Token[2] for 1.2 or
            // later. Display lines parsed before the Version line always use the starting
            // positions.
            int EnablePos = 2, TaggedPos = 0;
            // Lines are split on CRLF only, with empty lines dropped; a reply that uses bare LF
            // would arrive as one line.
            foreach (string line in Response.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Both '=' and '|' separate fields, so a line such as Path0=12 gives the tokens
                // "Path0" and "12".
                string[] Token = line.Split(new char[] { '=', '|' });
              
                // The first switch handles section headers and single-line settings. A header only
                // changes SettingsMode, and the same line still goes on to the second switch,
                // where its name matches no case in the section processor.
                switch (Token[0])
                {
                    case "Debug":
                        SettingsMode = SettingsModeEnum.UnsetSettingsMode;
                        TriSonicaUserMode = TriSonicaUserModeEnum.DebugMode;
                        break;
                    case "Digital Gain":
                        SettingsMode = SettingsModeEnum.GainSettingsMode;
                        break;
                    case "Display":
                        SettingsMode = SettingsModeEnum.DisplaySettingsMode;
                        break;
                    case "Distance":
                        SettingsMode = SettingsModeEnum.DistanceSettingsMode;
                        break;
                    case "Factory":
                        SettingsMode = SettingsModeEnum.UnsetSettingsMode;
                        TriSonicaUserMode = TriSonicaUserModeEnum.FactoryMode;
                        break;
                    case "Offset":
                        SettingsMode = SettingsModeEnum.OffsetSettingsMode;
                        break;
                    case "ReceiveOutput":
                        // The number is used directly as the combo box index. This case leaves the
                        // section unchanged, so the line is also passed to the current section's
                        // processor.
                        comboBoxMoveValue.SelectedIndex = Convert.ToInt32(Token[1]);
                        break;
                    case "Tagged":
                        // TriSonicaVersion here is whatever value was set before this line, so if
                        // the Version line comes later in the reply, a value from an earlier read
                        // decides. Below 1.2 a single global tagged flag applies; from 1.2 on,
                        // tagging is read per item through TaggedPos.
                        if (TriSonicaVersion < 1.2)
                        {
                            if (Token[1].Contains("1")) SetGlobalTagged(true);
                            else SetGlobalTagged(false);
                        }
                        break;
                    case "Trigger":
                        SettingsMode = SettingsModeEnum.TriggerSettingsMode;
                        break;
                    case "Probe":
                        SettingsMode = SettingsModeEnum.ProbeSettingsMode;
                        break;
                    case "Version":
                        // Version sets the section to Unset, so the lines after it are ignored
                        // until the next header.
                        UpdateTriSonicaVersion(Token[1]);
                        //version is after debug so we would need to reload the settings here if debug was before version
                        if (TriSonicaVersion >= 1.2)
                        {
                            // For 1.2 or later, a display line that splits into five tokens takes
                            // its enable flag from Token[4] and its tagged flag from Token[2].
                            EnablePos = 4;
                            TaggedPos = 2;
                        }
                        SettingsMode = SettingsModeEnum.UnsetSettingsMode;
                        break;
                }
                // Every line, header lines included, is passed to the processor of the current
                // section; in Unset it goes nowhere.
                switch (SettingsMode)
                {
                    case SettingsModeEnum.DisplaySettingsMode:
                        processDisplaySettings(Token, EnablePos, TaggedPos);
                        break;
                    case SettingsModeEnum.DistanceSettingsMode:
                        processDistanceSettings(Token);
                        break;
                    case SettingsModeEnum.GainSettingsMode:
                        processGainSettings(Token);
                        break;
                    case SettingsModeEnum.OffsetSettingsMode:
                        processOffsetSettings(Token);
                        break;
                    case SettingsModeEnum.ProbeSettingsMode:
                        processProbeSettings(Token);
                            
                        break;
                    case SettingsModeEnum.TriggerSettingsMode:
                        processTriggerSettings(Token);
                        break;
                }
            }
            //update the enabled features for humidity, pressure, compass, level
            //RH TEMP
            checkBoxRHTempSensor.IsEnabled = TempRHSensorPresent;
            checkBoxRHSensor.IsEnabled = TempRHSensorPresent;
            checkBoxHumidity.IsEnabled = TempRHSensorPresent;
            checkBoxDewPoint.IsEnabled = TempRHSensorPresent;
            checkBoxTaggedRHTempSensor.IsEnabled = TempRHSensorPresent;
            checkBoxTaggedRHSensor.IsEnabled = TempRHSensorPresent;
            checkBoxTaggedHumidity.IsEnabled = TempRHSensorPresent;
            checkBoxTaggedDewPoint.IsEnabled = TempRHSensorPresent;
            // An absent sensor's group is unchecked as well as disabled, so a box turned on by the
            // display section is forced off. Only the checkboxes are cleared; the SonicData
            // Present flags set during parsing keep their values.
            if (!TempRHSensorPresent)
            {
                checkBoxRHTempSensor.IsChecked = false;
                checkBoxRHSensor.IsChecked = false;
                checkBoxHumidity.IsChecked = false;
                checkBoxDewPoint.IsChecked = false;
                checkBoxTaggedRHTempSensor.IsChecked = false;
                checkBoxTaggedRHSensor.IsChecked = false;
                checkBoxTaggedHumidity.IsChecked = false;
                checkBoxTaggedDewPoint.IsChecked = false;
            }
            if (TriSonicaVersion < 1.2) //Probe only has one flag for Temp_RH and pressure sensor so its the same for both, display error CSV has A, B, C pressure sensors and not A, B
            {
                // This overwrites any Pressure flag found in the probe section, so below 1.2 the
                // pressure group is enabled exactly when the RH group is.
                PressureSensorPresent = TempRHSensorPresent; //PressureTemp and pressure sensor are associated with temp_RH sensor (sftw display isnt setup for pressure sensor A, B, C)
            }
            //Pressure
            checkBoxPressureTemp.IsEnabled = PressureSensorPresent;
            checkBoxPressureSensor.IsEnabled = PressureSensorPresent;
            checkBoxAirDensity.IsEnabled = PressureSensorPresent;
            checkBoxTaggedPressureTemp.IsEnabled = PressureSensorPresent;
            checkBoxTaggedPressureSensor.IsEnabled = PressureSensorPresent;
            checkBoxTaggedAirDensity.IsEnabled = PressureSensorPresent;
            // Air density is grouped with pressure, so it is cleared whenever the pressure flag is
            // false.
            if (!PressureSensorPresent)
            {
                checkBoxPressureTemp.IsChecked = false;
                checkBoxPressureSensor.IsChecked = false;
                checkBoxAirDensity.IsChecked = false;
                checkBoxTaggedPressureTemp.IsChecked = false;
                checkBoxTaggedPressureSensor.IsChecked = false;
                checkBoxTaggedAirDensity.IsChecked = false;
            }

            //Level
            checkBoxLevelX.IsEnabled = LevelSensorPresent;
            checkBoxLevelY.IsEnabled = LevelSensorPresent;
            checkBoxLevelZ.IsEnabled = LevelSensorPresent;
            checkBoxPitch.IsEnabled = LevelSensorPresent;
            checkBoxRoll.IsEnabled = LevelSensorPresent;
            checkBoxTaggedLevelX.IsEnabled = LevelSensorPresent;
            checkBoxTaggedLevelY.IsEnabled = LevelSensorPresent;
            checkBoxTaggedLevelZ.IsEnabled = LevelSensorPresent;
            checkBoxTaggedPitch.IsEnabled = LevelSensorPresent;
            checkBoxTaggedRoll.IsEnabled = LevelSensorPresent;
            // Pitch and roll follow the level sensor flag along with the three level axes.
            if (!LevelSensorPresent)
            {
                checkBoxLevelX.IsChecked = false;
                checkBoxLevelY.IsChecked = false;
                checkBoxLevelZ.IsChecked = false;
                checkBoxPitch.IsChecked = false;
                checkBoxRoll.IsChecked = false;
                checkBoxTaggedLevelX.IsChecked = false;
                checkBoxTaggedLevelY.IsChecked = false;
                checkBoxTaggedLevelZ.IsChecked = false;
                checkBoxTaggedPitch.IsChecked = false;
                checkBoxTaggedRoll.IsChecked = false;
            }
            //Compass
            checkBoxMagneticT.IsEnabled = CompassSensorPresent;
            checkBoxMagneticX.IsEnabled = CompassSensorPresent;
            checkBoxMagneticY.IsEnabled = CompassSensorPresent;
            checkBoxMagneticZ.IsEnabled = CompassSensorPresent;
            checkBoxHeading.IsEnabled = CompassSensorPresent;
            // True heading has no case in the display section, so only this block sets whether it
            // is enabled, and it is cleared here when no compass is present.
            checkBoxTrueHeading.IsEnabled = CompassSensorPresent;
            checkBoxTaggedMagneticT.IsEnabled = CompassSensorPresent;
            checkBoxTaggedMagneticX.IsEnabled = CompassSensorPresent;
            checkBoxTaggedMagneticY.IsEnabled = CompassSensorPresent;
            checkBoxTaggedMagneticZ.IsEnabled = CompassSensorPresent;
            checkBoxTaggedHeading.IsEnabled = CompassSensorPresent;
            checkBoxTaggedTrueHeading.IsEnabled = CompassSensorPresent;
            if (!CompassSensorPresent)
            {
                checkBoxMagneticT.IsChecked = false;
                checkBoxMagneticX.IsChecked = false;
                checkBoxMagneticY.IsChecked = false;
                checkBoxMagneticZ.IsChecked = false;
                checkBoxHeading.IsChecked = false;
                checkBoxTrueHeading.IsChecked = false;
                checkBoxTaggedMagneticT.IsChecked = false;
                checkBoxTaggedMagneticX.IsChecked = false;
                checkBoxTaggedMagneticY.IsChecked = false;
                checkBoxTaggedMagneticZ.IsChecked = false;
                checkBoxTaggedHeading.IsChecked = false;
                checkBoxTaggedTrueHeading.IsChecked = false;
            }
            // The flag is cleared before the version request, so sendVersionCommand runs after the
            // settings exchange has ended.
            SettingCommandActive = false;
            sendVersionCommand();
            // The version is applied again from the firmware version label's content, which must
            // be non-null for ToString to succeed.
            UpdateTriSonicaVersion(labelSettingsFWVersion.Content.ToString());
        }

       
        /// <summary>
        /// Clears FirstEOLFound; nothing else is reset here.
        /// </summary>
        private void InitializeTermnalTab()
        {
            FirstEOLFound = false;

        }

    }
} //namespace Trisonica
