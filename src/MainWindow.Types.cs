using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Trisonica
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //=============================================================
        // TriSonica class throws this enum with a Console.WriteLine()
        //
        public enum SYSTEMSTATUS
        {
            /// <summary>
            /// The TriSonica class throws this enum with Console.WriteLine and carries no other
            /// data.
            /// </summary>
            STARTED,
            STOPPED
        }

        //=============================================================
        // A crude structure of the data that might be useful
        //
        public struct structSonicData
        {
            public structSonicStringValue TimeTag;          // HH:MM:SS
            public structSonicValue S;                      // Wind Speed 3D mps
            public structSonicValue S2D;                    // Wind Speed 2D mps
            public structSonicValue DTheta;                 // SD Wind direction deg
            public structSonicValue DPhi;                   // SD Wind direction deg
            public structSonicValue U;                      // E-W Display m/s
            public structSonicValue V;                      // N-S Display m/s
            public structSonicValue W;                      // Vertical Display m/s
            public structSonicValue T;                      // Supp deg C
            public structSonicValue C;                      // Speed of Sound (mps)
            public structSonicValue TRH_Temp;               // TRH Temp
            public structSonicValue TRH_Humidity;           // TRH %RH
            public structSonicValue Humidity;               // deprecated
            public structSonicValue DewPoint;               // deprecated
            public structSonicValue PressureTemp;           // deprecated
            public structSonicValue Pressure;               // deprecated
            public structSonicValue AirDensity;             // deprecated
            public structSonicValue Level_X;                // deg X-direction (-90 to +90)
            public structSonicValue Level_Y;                // deg Y-direction (-90 to +90)
            public structSonicValue Level_Z;                // deg Z-direction (0 to 360
            public structSonicValue Pitch;                  // deg Pitch
            public structSonicValue Roll;                   // deg Roll
            public structSonicValue Yaw;                    // deg Compass
            public structSonicValue CompassTemp;            // deg C Compass internal Temp
            public structSonicValue Compass_X;
            public structSonicValue Compass_Y;
            public structSonicValue Compass_Z;
            public structSonicValue Compass_Heading;        // deg - decl
            public structSonicValue Compass_TrueHeading;    // deg
            /// <summary>
            /// Count and Move are arrays, so a default or new structSonicData leaves them null;
            /// they have to be allocated before indexing, with three elements by their comments.
            /// </summary>
            public structSonicValue[] Count;                // 1-3
            public structSonicValue[] Move;                 // 1-3 (scaled by Distance)

            // I don't know that we are ever going to use this, but is defined in case
            //
            public structSonicStringValue Status;           // 1-3
        }

        /// <summary>
        /// Value alone cannot tell a measured zero from a default instance, since both hold 0;
        /// Present is the flag that separates them.
        /// </summary>
        public struct structSonicValue
        {
            public double Value;
            public bool Present;
            public bool Tagged;
        }

        public struct structSonicStringValue
        {
            public string S;
            public bool Enabled;
            public bool Present;    // Whether this was analyzed or not
            public bool Tagged;
        }

        //---------------------------------------------------------
        // Convert the JSON into a class conducive to converting
        // back into the method variables of C#
        //
        public class Display_Param_Settings
        {
            public string Description { get; set; }
            public bool Enabled { get; set; }
            public bool Tagged { get; set; }
            /// <summary>
            /// The JSON key contains a space, so it cannot match a C# property name and needs this
            /// explicit mapping; the other properties bind by name.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("Tag String")]
            public string TagString { get; set; }
            public int Decimals { get; set; }
        }
        public class Display_Params
        {
            public Display_Param_Settings PrimarySettings { get; set; }
            public Display_Param_Settings SecondarySettings { get; set; }
        }

        public class Instrument_Settings
        {
            public string Version { get; set; }
            public string MenuMode { get; set; }
            public Display_Params Display { get; set; }

        }

        public class JSON_SettingsResponse
        {
            // max 32 characters
            public Instrument_Settings Settings { get; set; }
        }

        //------------------------------------------------
        // Polled command structure which would be 
        //  collected with the Serial polling
        //
        private enum SonicCommandsEnum
        {
            CurrentSettings,                            // {"Settings?"}
            RawSonicData,                               // {"RS?"}
            FilteredSonicData,                          // {"FS?"}
            FilteredSonicHilbert,                       // {"HFS?"}
            FilteredSonicEnvelope,                      // {"EFS?"}
            SonicStatusArray,                           //  n/a
            Version,                                    // {"Version?"}
            NoCommand
        }

        //================================================
        // Notification structure on top of the Polling
        //  The Settings can change anytime
        //
        private enum SonicSettingsModes
        {
            NoMode,
            Display,
            Gain,
            Distance,
            Offset,
            Kalman
        }

        //================================================
        // Operational Settings
        //
        private enum OperatingModeEnum
        {
            User,
            Factory,
            Engineering
        }

        //------------------------------------------------------------
        // Current Settings are received after queried from the
        //   TriSonica client
        //
        private enum SettingsModeEnum
        {
            UnsetSettingsMode,
            DisplaySettingsMode,
            GainSettingsMode,
            TriggerSettingsMode,
            ProbeSettingsMode,
            DistanceSettingsMode,  // Step 0-5
            OffsetSettingsMode
        }

        //---------------------------------------------------------
        // Temporary naming the various serial settings for the various CalVols
        //
        private enum CalibrationProtocolLock_Enum
        {
            Unlocked,
            EIA_232,
            EIA_422,
            EIA_485
        }

        //--------------------------------------------------------
        // UserMode State Machine
        //
        private enum TriSonicaUserModeEnum
        {
            UserMode,
            FactoryMode,
            DebugMode,
        }

        //--------------------------------------------------------
        // Generalize a load and replace of JSON data received in
        // the form of a string
        //
        public class JSONCmdResponse
        {
            public int JSON { get; set; }
            public string Instrument { get; set; }
            public string Version { get; set; }
        }

        /// <summary>
        /// Table-driven CRC-16, most significant bit first, with no reflection and no final XOR.
        /// Example: with InitialCrcValue.Zeros the single byte 0x01 gives 0x1021, and
        /// ComputeChecksumBytes returns { 0x10, 0x21 }.
        /// </summary>
        public class Crc16Ccitt
        {
            // 4129 = x^16 + x^12 + x^5 + 1
            const ushort poly = 4129;
            ushort[] table = new ushort[256];
            ushort initialValue = 0;

            public ushort ComputeChecksum(byte[] bytes)
            {
                // An empty array returns the initial value unchanged.
                ushort crc = this.initialValue;
                for (int i = 0; i < bytes.Length; ++i)
                {
                    // The table is indexed by the register's top byte XORed with the next input
                    // byte; shifting left by 8 and casting to ushort drops the old top byte.
                    crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
                }

                return crc;
            }

            public byte[] ComputeChecksumBytes(byte[] bytes)
            {
                ushort crc = ComputeChecksum(bytes);
                // High byte first, so index 0 holds bits 15..8 and index 1 holds bits 7..0.
                byte[] result = { (byte)((crc >> 8) & 0xff), (byte)(crc & 0xff) };

                return result;
            }

            public Crc16Ccitt(InitialCrcValue initialValue)
            {
                // The enum value becomes the starting register; all three members fit in 16 bits.
                this.initialValue = (ushort)initialValue;

                UInt16 temp, a;
                // Each entry is the CRC of byte i run through a zero register: i sits in the top
                // byte and eight shift steps divide it by the polynomial. Example: entry 1 starts
                // as 0x0100, reaches 0x8000 on the eighth step and becomes 0x1021.
                for (UInt16 i = 0; i < table.Length; ++i)
                {
                    temp = 0;
                    a = (ushort)(i << 8);
                    for (int j = 0; j < 8; ++j)
                    {
                        // The top bit of register XOR data decides whether the polynomial is XORed
                        // in after the shift.
                        if (((temp ^ a) & 0x8000) != 0)
                        {
                            temp = (ushort)((temp << 1) ^ poly);
                        }
                        else
                        {
                            temp <<= 1;
                        }
                        // Shifting a UInt16 truncates, so bits past 15 are dropped and a becomes 0
                        // after eight steps.
                        a <<= 1;
                    }
                    table[i] = temp;
                }
            }
        }

        public enum InitialCrcValue
        {
            /// <summary>
            /// Zeros is 0; the other two members are alternative starting register values for the
            /// constructor.
            /// </summary>
            Zeros,
            NonZero1 = 0xFFFF,
            NonZero2 = 0x1D0F,
        }

        //-------------------------------------------------------------
        //  Proposed struct to characterize linear calibration
        //
        // Using single point calibration-offset
        //
        // T_Volt is temperature transponder voltage and T_Ref is a reference temperature of the air
        //   both taken at the same time. These two points give us an offset between the temperature
        //   transponder and the real temperature... where T_Volt - T_Ref = Offset for Temperature calibration
        //
        // RH_Volt in TRH transponder voltage and RH_Ref is output of a RH generator to set the RH at a certain
        //   set point. The difference between RH_Volt and RH_Ref = Offset for RF calibration
        //
        public struct CalibrationDataStruct
        {
            public double T;   // Temperature offset
            public double RH;  // RH offset
        }
    }

    public class JSON_Parse
    {

        private int Level;
        private string S;
        public JSON_Parse(string Input)
        {
            // Every whitespace character is removed, including inside quoted strings, so a key
            // such as "Tag String" reaches GetCommand as "TagString".
            var chars = Input.Where(c => !char.IsWhiteSpace(c)).ToArray();
            S = new string(chars);
        }

        // Remove all of the opening brace in the command field and record the level - to
        //  deal with unexpected fields
        private bool RemoveOpenBrace()
        {
            // Each pass drops everything up to and including the next '{', so afterwards S holds
            // only the text after the last brace, and Level counts every brace seen, not the
            // nesting depth there. Example: {"a":{"b":1},"c":{"d":2}} leaves "d":2}} with Level 3.
            int FirstBrace = S.IndexOf('{');
            if (FirstBrace >= 0)
            {
                while (FirstBrace >= 0)
                {
                    Level++;
                    S = S.Remove(0, FirstBrace + 1);
                    FirstBrace = S.IndexOf('{');
                }
                // No '{' is left in S after the loop.
                return true;
            }
            return false;
        }

        // First, remove all of the opening braces and count the number of them in
        //  order to resolve the level of the JSON
        public string GetCommand()
        {
            // Level restarts at zero on each call but S does not, so a second call finds no brace
            // and returns null.
            Level = 0;
            if (RemoveOpenBrace() == true)
            {
                // The command is the first quoted token after the last '{'. Example: { "Settings?"
                // } becomes {"Settings?"} and yields Settings? with Level 1. At least two double
                // quotes must follow the last brace; with fewer, the length goes negative and
                // Substring throws ArgumentOutOfRangeException.
                int FirstDoubleQuote = S.IndexOf('"') + 1;
                int SecondDoubleQuote = S.IndexOf('"', FirstDoubleQuote);
                int CommandLength = SecondDoubleQuote - FirstDoubleQuote;
                string Command = S.Substring(FirstDoubleQuote, CommandLength);

                return Command;
            }
            else { return null; }
        }

    }

}
