namespace Lunar.Audio.Midi.Event {
    /**
     * 
     * @brief	Class of MIDI real-time events
     * 
     */

    public class RealTimeEvent : MidiEvent {
        /**
         * 
         * @brief	Constructor
         * @param	delta	Delta time since last event in the track
         * @param	status	Status of the message
         * @param	data1	First byte of the message
         * @param	data2	Second byte of the message
         * 
         */

        public RealTimeEvent(int delta, byte status, byte data1, byte data2) : base(delta, status, data1, data2) { }

        /**
         * @brief	Channel of the event
         * @return	-1
        */

        override public int Channel { get { return -1; } }

        /**
         * 
         * @brief	Command of the event
         * @return	Command of the event
         *
         */

        override public int Command { get { return (message & 0xFF); } }
    }
}
