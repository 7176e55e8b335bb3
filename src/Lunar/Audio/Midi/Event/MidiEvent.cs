using System;

namespace Lunar.Audio.Midi.Event {
    /**
    * 
    * @brief	Base class of MIDI events
    *  
    */

    public class MidiEvent {
        /// <summary>
        /// Holds whatever tick value the constructor or the DeltaTime setter last received.
        /// </summary>
        protected int time;

        protected int message;

        /**
         * 
         * @brief	Constructor
         * @param	delta	Delta time since the last event in the track
         * @param	status	Status of this message
         * @param	data1	Byte 1 of this message
         * @param	data2	Byte 2 of this message
         * 
         */

        public MidiEvent(int delta, byte status, byte data1, byte data2) {
            time = delta;
            // For status 0x93, data1 60 and data2 100, message is 0x643C93. Channel then gives 3,
            // Command 0x90, Data1 60 and Data2 100, and the bits above 23 are always zero.
            message = (status) | (data1 << 8) | (data2 << 16);
        }

        /**
         * 
         * @brief	Delta time of this event in respect to the beginning of the track
         * @return	Delta time of this event in respect to the beginning of the track
         * 
         */

        public int DeltaTime { get { return time; } set { time = value; } }

        /**
         * 
         * @brief	Return the channel of this event
         * @return	Channel of this event
         * 
         */
        public virtual int Channel { get { return (message & 0xF); } }

        /**
         * 
         * @brief	Command of this event
         * @return	Command of this event
         * 
         */

        public virtual int Command { get { return (message & 0xF0); } }

        /**
         * 
         * @brief	Byte 1 of this event
         * @return	Byte 1 of this event	
         * 
         */

        public int Data1 { get { return (message & 0xFF00) >> 8; } }

        /**
         *
         * @brief	Byte 2 of this event
         * @return	Byte 2 of this event
         * 
         */
        public int Data2 { get { return (message & 0xFF0000) >> 16; } }

        /**
         * 
         * @brief	Converts the event to String
         * @return	MidiEvent as String
         * 
         */

        public override string ToString() {
            String s = "MidiEvent: ";
            s += Enum.GetName(typeof(MidiEventTypeEnum), Command);

            // 0xB0 is a control change, where Data1 names the controller.
            if (Command == 0xB0) {
                s += "(";
                s += Enum.GetName(typeof(ControllerTypeEnum), Data1);
                s += ")";
            }
            return s;
        }
    }
}
