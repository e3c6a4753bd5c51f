/*
 * Turns the main window's check boxes and buttons into brace-wrapped text commands for the
 * connected device. Each handler passes a command string to SendCommand and, for most tag boxes,
 * copies the new state into the Tagged flag of a SonicData entry. Group boxes push their state
 * down to their child boxes, and setting IsChecked from code raises the child's own Checked or
 * Unchecked event in WPF. While SettingCommandActive is true, no handler sends anything and only
 * local state changes. Tag commands go out only when TriSonicaVersion is at least 1.2, and
 * TriSonicaUserMode tracks which factory or debug mode the window last requested.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Forms.DataVisualization.Charting;

namespace Trisonica
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Group handler for the eight path boxes numbered 0 to 7. WPF raises a child's Checked
        /// event only when its value actually changes, so children that are already checked stay
        /// silent and each unchecked child fires whatever handler is attached to it.
        /// </summary>
        private void checkBoxPathMove_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            checkBoxPath0Move.IsChecked = true;
            checkBoxPath1Move.IsChecked = true;
            checkBoxPath2Move.IsChecked = true;
            checkBoxPath3Move.IsChecked = true;
            checkBoxPath4Move.IsChecked = true;
            checkBoxPath5Move.IsChecked = true;
            checkBoxPath6Move.IsChecked = true;
            checkBoxPath7Move.IsChecked = true;
            // The group command is sent after the children are updated and only when
            // SettingCommandActive is false. While that flag is set, the boxes change on screen
            // but nothing reaches the device.
            if (!SettingCommandActive) SendCommand(@"{show move}");
        }
        /// <summary>
        /// Mirror of the Checked handler above: it clears the same eight children, then sends the
        /// hide form of the same command unless sending is suppressed.
        /// </summary>
        private void checkBoxPathMove_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            checkBoxPath0Move.IsChecked = false;
            checkBoxPath1Move.IsChecked = false;
            checkBoxPath2Move.IsChecked = false;
            checkBoxPath3Move.IsChecked = false;
            checkBoxPath4Move.IsChecked = false;
            checkBoxPath5Move.IsChecked = false;
            checkBoxPath6Move.IsChecked = false;
            checkBoxPath7Move.IsChecked = false;
            if (!SettingCommandActive) SendCommand(@"{hide move}");
        }

        /// <summary>
        /// Group box for the four speed-of-sound path boxes A to D. Checking it checks all four
        /// children, and any Checked handlers attached to those children run as a result.
        /// </summary>
        private void checkBoxSpeedofSoundPath_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            checkBoxSpeedofSoundPathA.IsChecked = true;
            checkBoxSpeedofSoundPathB.IsChecked = true;
            checkBoxSpeedofSoundPathC.IsChecked = true;
            checkBoxSpeedofSoundPathD.IsChecked = true;
            // A single group command is sent here, separate from any per-path commands the
            // children's own handlers may send.
            if (!SettingCommandActive) SendCommand(@"{show pathcs}");
        }
        /// <summary>
        /// Clears the four speed-of-sound path boxes and sends the matching hide command. As with
        /// the other group handlers, nothing is sent while SettingCommandActive is true.
        /// </summary>
        private void checkBoxSpeedofSoundPath_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            checkBoxSpeedofSoundPathA.IsChecked = false;
            checkBoxSpeedofSoundPathB.IsChecked = false;
            checkBoxSpeedofSoundPathC.IsChecked = false;
            checkBoxSpeedofSoundPathD.IsChecked = false;
            if (!SettingCommandActive) SendCommand(@"{hide pathcs}");
        }

        /// <summary>
        /// Group box for the four air-speed path boxes A to D. It works like the speed-of-sound
        /// group but uses a different command word.
        /// </summary>
        private void checkBoxAirSpeedPath_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            checkBoxAirSpeedPathA.IsChecked = true;
            checkBoxAirSpeedPathB.IsChecked = true;
            checkBoxAirSpeedPathC.IsChecked = true;
            checkBoxAirSpeedPathD.IsChecked = true;
            if (!SettingCommandActive) SendCommand(@"{show pathws}");
        }
        /// <summary>
        /// Clears the four air-speed path children first, then sends the hide command unless
        /// sending is suppressed.
        /// </summary>
        private void checkBoxAirSpeedPath_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            checkBoxAirSpeedPathA.IsChecked = false;
            checkBoxAirSpeedPathB.IsChecked = false;
            checkBoxAirSpeedPathC.IsChecked = false;
            checkBoxAirSpeedPathD.IsChecked = false;
            if (!SettingCommandActive) SendCommand(@"{hide pathws}");
        }

        /// <summary>
        /// Sends its command every time the button is clicked. It does not check
        /// SettingCommandActive, the device version or the user mode.
        /// </summary>
        private void buttonNVWrite_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SendCommand(@"{nvwrite}");
        }

        /// <summary>
        /// Sets 49 tagged-field boxes to State in one pass. Only boxes whose value really changes
        /// raise Checked or Unchecked. For example, calling it with true when ten of them are
        /// already checked fires at most 39 handlers, and each of those can send one tag command.
        /// Callers that want only the on-screen state to change must set SettingCommandActive
        /// first.
        /// </summary>
        private void SetGlobalTagged(bool State)
        {
            checkBoxTaggedWindSpeed.IsChecked = State;
            checkBoxTaggedWindSpeed2D.IsChecked = State;
            checkBoxTaggedWindDirectionTheta.IsChecked = State;
            checkBoxTaggedWindDirectionPhi.IsChecked = State;
            checkBoxTaggedUAxis.IsChecked = State;
            checkBoxTaggedVAxis.IsChecked = State;
            checkBoxTaggedWAxis.IsChecked = State;
            checkBoxTaggedSonicTemp.IsChecked = State;
            checkBoxTaggedSpeedofSound.IsChecked = State;
            checkBoxTaggedRHTempSensor.IsChecked = State;
            checkBoxTaggedRHSensor.IsChecked = State;
            checkBoxTaggedDewPoint.IsChecked = State;
            checkBoxTaggedPressureTemp.IsChecked = State;
            checkBoxTaggedPressureSensor.IsChecked = State;
            checkBoxTaggedAirDensity.IsChecked = State;
            checkBoxTaggedLevelX.IsChecked = State;
            checkBoxTaggedLevelY.IsChecked = State;
            checkBoxTaggedLevelZ.IsChecked = State;
            checkBoxTaggedPitch.IsChecked = State;
            checkBoxTaggedRoll.IsChecked = State;
            checkBoxTaggedMagneticT.IsChecked = State;
            checkBoxTaggedMagneticX.IsChecked = State;
            checkBoxTaggedMagneticY.IsChecked = State;
            checkBoxTaggedMagneticZ.IsChecked = State;
            checkBoxTaggedHeading.IsChecked = State;
            checkBoxTaggedSpeedofSoundPathA.IsChecked = State;
            checkBoxTaggedSpeedofSoundPathB.IsChecked = State;
            checkBoxTaggedSpeedofSoundPathC.IsChecked = State;
            checkBoxTaggedSpeedofSoundPathD.IsChecked = State;
            checkBoxTaggedAirSpeedPathA.IsChecked = State;
            checkBoxTaggedAirSpeedPathB.IsChecked = State;
            checkBoxTaggedAirSpeedPathC.IsChecked = State;
            checkBoxTaggedAirSpeedPathD.IsChecked = State;
            checkBoxTaggedPath0Counts.IsChecked = State;
            checkBoxTaggedPath1Counts.IsChecked = State;
            checkBoxTaggedPath2Counts.IsChecked = State;
            checkBoxTaggedPath3Counts.IsChecked = State;
            checkBoxTaggedPath4Counts.IsChecked = State;
            checkBoxTaggedPath5Counts.IsChecked = State;
            checkBoxTaggedPath6Counts.IsChecked = State;
            checkBoxTaggedPath7Counts.IsChecked = State;
            checkBoxTaggedPath0Move.IsChecked = State;
            checkBoxTaggedPath1Move.IsChecked = State;
            checkBoxTaggedPath2Move.IsChecked = State;
            checkBoxTaggedPath3Move.IsChecked = State;
            checkBoxTaggedPath4Move.IsChecked = State;
            checkBoxTaggedPath5Move.IsChecked = State;
            checkBoxTaggedPath6Move.IsChecked = State;
            checkBoxTaggedPath7Move.IsChecked = State;
        }

        /// <summary>
        /// Requests factory mode on or off and records the request in TriSonicaUserMode.
        /// SetDebugMode calls it when it needs to pass through factory mode.
        /// </summary>
        public void SetFactoryMode(bool State)
        {
            if (State)
            {
                // Enabling is skipped when the recorded mode is already FactoryMode. Calling
                // SetFactoryMode(true) twice therefore sends only one enable command. Coming from
                // DebugMode still sends it, because DebugMode is not FactoryMode.
                if (TriSonicaUserMode != TriSonicaUserModeEnum.FactoryMode)
                {
                    SendCommand(@"{factory enable}");
                    TriSonicaUserMode = TriSonicaUserModeEnum.FactoryMode;
                }
            }
            else
            {
                    // The disable path has no guard, so every call with false sends the command
                    // and sets UserMode, whatever the previous mode was.
                    SendCommand(@"{factory disable}");
                    TriSonicaUserMode = TriSonicaUserModeEnum.UserMode;
            }
        }

        /// <summary>
        /// Debug mode is reached through factory mode. From UserMode, SetDebugMode(true) sends the
        /// factory enable command and then the debug enable command. From FactoryMode it sends only
        /// the debug enable command. If the mode is already DebugMode, it sends nothing.
        /// </summary>
        public void SetDebugMode(bool State)
        {
            if (State)
            {
                if (TriSonicaUserMode != TriSonicaUserModeEnum.DebugMode)
                {
                    // The nested SetFactoryMode call sets TriSonicaUserMode to FactoryMode before
                    // the debug command goes out. That value is overwritten with DebugMode two
                    // lines later.
                    if (TriSonicaUserMode == TriSonicaUserModeEnum.UserMode)
                    {
                        // Switch to factory mode before entering debug mode.
                        SetFactoryMode(true);
                    }
                    // This must run after the factory switch above so the two commands reach
                    // SendCommand in factory-then-debug order.
                    SendCommand(@"{debug enable}");
                    TriSonicaUserMode = TriSonicaUserModeEnum.DebugMode;
                }
            }
            else
            {
                // Turning debug off records UserMode rather than FactoryMode, even though entering
                // debug mode went through factory mode. No factory disable command is sent here.
                SendCommand(@"{debug disable}");
                TriSonicaUserMode = TriSonicaUserModeEnum.UserMode;
            }
        }

        /// <summary>
        /// This is the fallback for every tag and untag handler when TriSonicaVersion is below 1.2.
        /// It shows a modal message box and sends nothing to the device.
        /// </summary>
        private void SendTagAllCommand()
        {
            System.Windows.MessageBox.Show("Feature Not Implemented for this version of TriSonica", "No Implemented");
        }

        /// <summary>
        /// Tag handler pattern shared by the handlers below. When sending is allowed, versions of
        /// 1.2 or higher get a tag command, and lower versions get the message box. For example, at
        /// version 1.1 checking this box shows the message box yet still marks the entry as tagged.
        /// </summary>
        private void checkBoxTaggedWindSpeed_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                // The version is compared as a number, so 1.2 and 1.25 both send the command and
                // 1.19 falls back to the message box.
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag S}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            // The local Tagged flag is set outside both conditions. It follows the check box even
            // when no command was sent because of SettingCommandActive or the version.
            SonicData.S.Tagged = true;
        }
        /// <summary>
        /// Untag counterpart of the handler above. It uses the same version gate and clears the
        /// same SonicData entry unconditionally.
        /// </summary>
        private void checkBoxTaggedWindSpeed_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if(TriSonicaVersion>=1.2)
                {
                    SendCommand(@"{untag S}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.S.Tagged = false;
        }

        /// <summary>
        /// Same pattern for the two-dimensional speed box, which uses the S2D command token and the
        /// SonicData.S2D entry.
        /// </summary>
        private void checkBoxTaggedWindSpeed2D_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag S2D}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.S2D.Tagged = true;
        }
        /// <summary>
        /// Untag form for S2D. The local flag is cleared even when the message box path is taken.
        /// </summary>
        private void checkBoxTaggedWindSpeed2D_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag S2D}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.S2D.Tagged = false;
        }
        /// <summary>
        /// Tags the D token and marks SonicData.DTheta. The command token and the SonicData field
        /// name differ, so a maintainer must keep both in step when renaming either.
        /// </summary>
        private void checkBoxTaggedWindDirectionTheta_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag D}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.DTheta.Tagged = true;
        }
        /// <summary>
        /// Untag form for D. It clears DTheta locally regardless of version.
        /// </summary>
        private void checkBoxTaggedWindDirectionTheta_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag D}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.DTheta.Tagged = false;
        }
        /// <summary>
        /// Tags the DV token and marks SonicData.DPhi. As with D, the device token and the local
        /// field are named differently.
        /// </summary>
        private void checkBoxTaggedWindDirectionPhi_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag DV}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.DPhi.Tagged = true;
        }
        /// <summary>
        /// Untag form for DV. SonicData.DPhi.Tagged is cleared even if the command was suppressed.
        /// </summary>
        private void checkBoxTaggedWindDirectionPhi_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag DV}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.DPhi.Tagged = false;
        }
        /// <summary>
        /// Tags the U token and sets SonicData.U. It follows the shared check-then-fallback
        /// pattern.
        /// </summary>
        private void checkBoxTaggedUAxis_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag U}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.U.Tagged = true;
        }
        /// <summary>
        /// Untag form for U. It clears the U entry after the optional command.
        /// </summary>
        private void checkBoxTaggedUAxis_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag U}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.U.Tagged = false;
        }
        /// <summary>
        /// Tags the V token and sets SonicData.V.
        /// </summary>
        private void checkBoxTaggedVAxis_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag V}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.V.Tagged = true;
        }
        /// <summary>
        /// Untag form for V. The SonicData entry is updated even when SettingCommandActive is true.
        /// </summary>
        private void checkBoxTaggedVAxis_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag V}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.V.Tagged = false;
        }
        /// <summary>
        /// Tags the W token and sets SonicData.W.
        /// </summary>
        private void checkBoxTaggedWAxis_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag W}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.W.Tagged = true;
        }
        /// <summary>
        /// Untag form for W. It clears SonicData.W.Tagged after any command or message box.
        /// </summary>
        private void checkBoxTaggedWAxis_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag W}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.W.Tagged = false;
        }

        /// <summary>
        /// Tags the T token and sets SonicData.T.
        /// </summary>
        private void checkBoxTaggedSonicTemp_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag T}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.T.Tagged = true;
        }
        /// <summary>
        /// Untag form for T. It clears SonicData.T locally.
        /// </summary>
        private void checkBoxTaggedSonicTemp_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag T}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.T.Tagged = false;
        }
        /// <summary>
        /// Tags the Cs token but updates SonicData.C, so the device token and the local field name
        /// differ here.
        /// </summary>
        private void checkBoxTaggedSpeedofSound_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag Cs}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.C.Tagged = true;
        }
        /// <summary>
        /// Untag form for Cs. It clears SonicData.C.Tagged.
        /// </summary>
        private void checkBoxTaggedSpeedofSound_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag Cs}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.C.Tagged = false;
        }

        /// <summary>
        /// Tags the RHTemp token and sets the TRH_Temp entry.
        /// </summary>
        private void checkBoxTaggedRHTempSensor_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag RHTemp}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.TRH_Temp.Tagged = true;
        }
        /// <summary>
        /// Untag form for RHTemp. It clears TRH_Temp regardless of the version path.
        /// </summary>
        private void checkBoxTaggedRHTempSensor_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag RHTemp}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.TRH_Temp.Tagged = false;
        }
        /// <summary>
        /// Tags the RH token and sets TRH_Humidity, which is a different entry from
        /// SonicData.Humidity used by the H handlers below.
        /// </summary>
        private void checkBoxTaggedRHSensor_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag RH}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.TRH_Humidity.Tagged = true;
        }
        /// <summary>
        /// Untag form for RH. It clears TRH_Humidity only.
        /// </summary>
        private void checkBoxTaggedRHSensor_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag RH}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.TRH_Humidity.Tagged = false;
        }
        /// <summary>
        /// Tags the H token and sets SonicData.Humidity. It is separate from the RH pair, which
        /// uses TRH_Humidity.
        /// </summary>
        private void checkBoxTaggedHumidity_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag H}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Humidity.Tagged = true;
        }
        /// <summary>
        /// Untag form for H. It clears SonicData.Humidity.Tagged.
        /// </summary>
        private void checkBoxTaggedHumidity_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag H}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Humidity.Tagged = false;
        }
        /// <summary>
        /// Tags the DP token and sets SonicData.DewPoint.
        /// </summary>
        private void checkBoxTaggedDewPoint_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag DP}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.DewPoint.Tagged = true;
        }
        /// <summary>
        /// Untag form for DP. It clears the DewPoint entry locally in every case.
        /// </summary>
        private void checkBoxTaggedDewPoint_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag DP}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.DewPoint.Tagged = false;
        }

        /// <summary>
        /// Tags the PTemp token and sets SonicData.PressureTemp.
        /// </summary>
        private void checkBoxTaggedPressureTemp_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag PTemp}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.PressureTemp.Tagged = true;
        }
        /// <summary>
        /// Untag form for PTemp. It clears PressureTemp after the optional command.
        /// </summary>
        private void checkBoxTaggedPressureTemp_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag PTemp}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.PressureTemp.Tagged = false;
        }
        /// <summary>
        /// Tags the P token and sets SonicData.Pressure.
        /// </summary>
        private void checkBoxTaggedPressureSensor_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag P}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Pressure.Tagged = true;
        }
        /// <summary>
        /// Untag form for P. It clears SonicData.Pressure.Tagged.
        /// </summary>
        private void checkBoxTaggedPressureSensor_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag P}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Pressure.Tagged = false;
        }
        /// <summary>
        /// Tags the Density token and sets SonicData.AirDensity.
        /// </summary>
        private void checkBoxTaggedAirDensity_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag Density}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.AirDensity.Tagged = true;
        }
        /// <summary>
        /// Untag form for Density. It clears AirDensity regardless of version.
        /// </summary>
        private void checkBoxTaggedAirDensity_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag Density}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.AirDensity.Tagged = false;
        }

        /// <summary>
        /// Tags the LevelX token and sets SonicData.Level_X. The token has no underscore but the
        /// field does.
        /// </summary>
        private void checkBoxTaggedLevelXSensor_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag LevelX}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Level_X.Tagged = true;
        }
        /// <summary>
        /// Untag form for LevelX. It clears Level_X locally.
        /// </summary>
        private void checkBoxTaggedLevelXSensor_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag LevelX}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Level_X.Tagged = false;
        }

        /// <summary>
        /// Tags the LevelY token and sets SonicData.Level_Y.
        /// </summary>
        private void checkBoxTaggedLevelYSensor_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag LevelY}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Level_Y.Tagged = true;
        }
        /// <summary>
        /// Untag form for LevelY. It clears Level_Y after any command.
        /// </summary>
        private void checkBoxTaggedLevelYSensor_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag LevelY}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Level_Y.Tagged = false;
        }
        /// <summary>
        /// Tags the LevelZ token and sets SonicData.Level_Z.
        /// </summary>
        private void checkBoxTaggedLevelZSensor_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag LevelZ}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Level_Z.Tagged = true;
        }
        /// <summary>
        /// Untag form for LevelZ. It clears Level_Z even when sending was suppressed.
        /// </summary>
        private void checkBoxTaggedLevelZSensor_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag LevelZ}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Level_Z.Tagged = false;
        }
        /// <summary>
        /// Tags the Pitch token and sets SonicData.Pitch.
        /// </summary>
        private void checkBoxTaggedPitch_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag Pitch}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Pitch.Tagged = true;
        }
        /// <summary>
        /// Untag form for Pitch. It clears SonicData.Pitch.Tagged.
        /// </summary>
        private void checkBoxTaggedPitch_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag Pitch}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Pitch.Tagged = false;
        }

        /// <summary>
        /// Tags the Roll token and sets SonicData.Roll.
        /// </summary>
        private void checkBoxTaggedRoll_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag Roll}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Roll.Tagged = true;
        }
        /// <summary>
        /// Untag form for Roll. It clears SonicData.Roll.Tagged.
        /// </summary>
        private void checkBoxTaggedRoll_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag Roll}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Roll.Tagged = false;
        }

        /// <summary>
        /// Tags the CTemp token and sets SonicData.CompassTemp.
        /// </summary>
        private void checkBoxTaggedCompassTemp_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag CTemp}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.CompassTemp.Tagged = true;
        }
        /// <summary>
        /// Untag form for CTemp. It clears CompassTemp regardless of the version branch.
        /// </summary>
        private void checkBoxTaggedCompassTemp_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag CTemp}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.CompassTemp.Tagged = false;
        }
        /// <summary>
        /// Tags the MagX token and sets SonicData.Compass_X.
        /// </summary>
        private void checkBoxTaggedCompassSensorX_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag MagX}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_X.Tagged = true;
        }
        /// <summary>
        /// Untag form for MagX. It clears Compass_X locally.
        /// </summary>
        private void checkBoxTaggedCompassSensorX_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag MagX}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_X.Tagged = false;
        }
        /// <summary>
        /// Tags the MagY token and sets SonicData.Compass_Y.
        /// </summary>
        private void checkBoxTaggedCompassSensorY_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag MagY}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_Y.Tagged = true;
        }
        /// <summary>
        /// Untag form for MagY. It clears Compass_Y after any command.
        /// </summary>
        private void checkBoxTaggedCompassSensorY_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag MagY}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_Y.Tagged = false;
        }
        /// <summary>
        /// Tags the MagZ token and sets SonicData.Compass_Z.
        /// </summary>
        private void checkBoxTaggedCompassSensorZ_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag MagZ}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_Z.Tagged = true;
        }
        /// <summary>
        /// Untag form for MagZ. It clears Compass_Z in every case.
        /// </summary>
        private void checkBoxTaggedCompassSensorZ_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag MagZ}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_Z.Tagged = false;
        }
        /// <summary>
        /// Tags the Heading token and sets SonicData.Compass_Heading.
        /// </summary>
        private void checkBoxTaggedCompassHeading_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag Heading}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_Heading.Tagged = true;
        }
        /// <summary>
        /// Untag form for Heading. It clears Compass_Heading.Tagged.
        /// </summary>
        private void checkBoxTaggedCompassHeading_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag Heading}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
            SonicData.Compass_Heading.Tagged = false;
        }
        /// <summary>
        /// Tags the TrueHead token. Unlike the handlers above, it changes no SonicData entry, so
        /// only the command or the message box results.
        /// </summary>
        private void checkBoxTaggedTrueHeading_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag TrueHead}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Untag form for TrueHead. Like its Checked handler, it touches no local SonicData state.
        /// </summary>
        private void checkBoxTaggedTrueHeading_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag TrueHead}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Tags the CsA token for speed-of-sound path A. This handler and the path handlers after
        /// it send commands only and update no SonicData entry.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathA_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag CsA}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Untag form for CsA. With SettingCommandActive true, this handler does nothing at all.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathA_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag CsA}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Tags the CsB token. It follows the same command-only pattern as path A.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathB_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag CsB}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Untag form for CsB. It sends the command or shows the message box, depending on the
        /// version.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathB_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag CsB}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Tags the CsC token, command only.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathC_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag CsC}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Untag form for CsC. Nothing happens while sending is suppressed.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathC_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag CsC}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Tags the CsD token, command only.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathD_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag CsD}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Untag form for CsD, using the same version gate as the other path handlers.
        /// </summary>
        private void checkBoxTaggedSpeedofSoundPathD_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag CsD}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }

        /// <summary>
        /// Tags the WSA token for air-speed path A. It is command only, with no SonicData change.
        /// </summary>
        private void checkBoxTaggedAirSpeedPathA_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{tag WSA}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
        /// <summary>
        /// Untag form for WSA. As with the other path handlers, an early-version device gets the
        /// message box instead of a command.
        /// </summary>
        private void checkBoxTaggedAirSpeedPathA_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!SettingCommandActive)
            {
                if (TriSonicaVersion >= 1.2)
                {
                    SendCommand(@"{untag WSA}");
                }
                else
                {
                    SendTagAllCommand();
                }
            }
        }
    }

}
