namespace Lunar.Audio.Midi.Event {
    /**
     * 
     * @brief	Class of MIDI system exclusive events
     * 
    */

    public class SystemExclusiveEvent : SystemCommonEvent {
        /// <summary>
        /// The id is split into Data1 (low byte) and Data2 (high byte), and ManufacturerId shifts
        /// them back together: id 0x1234 gives Data1 0x34, Data2 0x12 and ManufacturerId 0x1234.
        /// </summary>
        private byte[] mdata;

        /**
         * 
         * @brief	Constructor
         * @param	delta	Delta time since last event in the track
         * @param	status	Status of the message
         * @param	id		Manufacturer id
         * @param	data	Data bytes of the event
         * 
         */

        public SystemExclusiveEvent(int delta, byte status, short id, byte[] data) : base(delta, status, (byte)(id & 0xFF), (byte)(id >> 8)) { mdata = data; }

        /**
         * @brief	Data field
         * @return	Data field of the event
         * 
         */

        public byte[] Data { get { return mdata; } }

        /**
         * 
         * @brief	Returns the manufacturer id
         * @return	Manufacturer id of the event
         * 
         */

        public int ManufacturerId { get { return message >> 8; } }
    }
}
