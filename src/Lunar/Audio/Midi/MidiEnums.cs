/*
 * Gives names to the byte values of MIDI messages, grouped by where the byte sits: the command
 * nibble of a channel status byte, the controller number in Data1 of a 0xB0 message, the meta type
 * after 0xFF, and the system common status. MidiFile and Synthesizer compare raw bytes against
 * literals of the same values.
 */
namespace Lunar.Audio.Midi {
    /// <summary>
    /// Channel message commands (the high nibble of the status byte), named in MidiEvent.ToString.
    /// </summary>
    public enum MidiEventTypeEnum {
        /// <summary>
        /// The channel sits in the low nibble, so a status byte of 0x93 is Note_On on channel 3;
        /// mask with 0xF0 before comparing with these.
        /// </summary>
        Note_Off = 0x80,
        Note_On = 0x90,
        Note_Aftertouch = 0xA0,
        Controller = 0xB0,
        Program_Change = 0xC0,
        Channel_Aftertouch = 0xD0,
        Pitch_Bend = 0xE0
    }

    /// <summary>
    /// Control change numbers (Data1 of a 0xB0 message).
    /// </summary>
    public enum ControllerTypeEnum {
        /// <summary>
        /// Controllers 0-31 are the coarse halves and 32-63 the fine halves of the same control:
        /// Volume 7 pairs with Volume_Fine 39 (7 + 32).
        /// </summary>
        Bank_Select = 0,
        Modulation = 1,
        Breath_Controller = 2,
        Foot_Controller = 4,
        Portamento_Time = 5,
        Data_Entry = 6,
        Volume = 7,
        Balance = 8,
        Pan = 10,
        Expression = 11,
        Bank_Select_Fine = 32,
        Modulation_Fine = 33,
        Data_Entry_Fine = 38,
        Volume_Fine = 39,
        Pan_Fine = 42,
        Expression_Fine = 43,
        /// <summary>
        /// Pedal switches count as down at a value of 64 or more, as Synthesizer reads Hold_Pedal.
        /// </summary>
        Hold_Pedal = 64,
        Portamento = 65,
        Sostenuto_Pedal = 66,
        Soft_Pedal = 67,
        Legato_Pedal = 68,
        Hold_2_Pedal = 69,
        Effects_Level = 91,
        Tremolo_Level = 92,
        Chorus_Level = 93,
        Celeste_Level = 94,
        Phaser_Level = 95,
        Data_Increment = 96,
        Data_Decrement = 97,
        NRPN_Fine = 98,
        NRPN_Coarse = 99,
        RPN_Fine = 100,
        RPN_Coarse = 101,
        /// <summary>
        /// Numbers 120-127 are channel mode messages, not continuous controls.
        /// </summary>
        All_Sound_Off = 120,
        Reset_Controllers = 121,
        Local_Control = 122,
        All_Notes_Off = 123,
        Omni_Off = 124,
        Omni_On = 125,
        Mono_On = 126,
        Poly_On = 127
    }

    /// <summary>
    /// Meta event types (the byte after 0xFF in a MIDI file).
    /// </summary>
    public enum MetaEventTypeEnum {
        /// <summary>
        /// Types 0x01-0x07 hold text. Tempo holds three bytes of microseconds per quarter note.
        /// </summary>
        Sequence_Number = 0x00,
        Text_Event = 0x01,
        Copyright_Notice = 0x02,
        Sequence_Or_Track_Name = 0x03,
        Instrument_Name = 0x04,
        Lyric_Text = 0x05,
        Marker_Text = 0x06,
        Cue_Point = 0x07,
        Midi_Channel_Prefix = 0x20,
        Midi_Port = 0x21,
        End_of_Track = 0x2F,
        Tempo = 0x51,
        Smpte_Offset = 0x54,
        Time_Signature = 0x58,
        Key_Signature = 0x59,
        Sequencer_Specific = 0x7F
    }

    /// <summary>
    /// System common status bytes.
    /// </summary>
    public enum SystemCommonTypeEnum {
        /// <summary>
        /// 0xF0 and 0xF7 both start a length-prefixed block in a MIDI file.
        /// </summary>
        System_Exclusive = 0xF0,
        Mtc_Quarter_Frame = 0xF1,
        Song_Position = 0xF2,
        Song_Select = 0xF3,
        Tune_Request = 0xF6,
        End_Of_Exclusive = 0xF7
    }
}
