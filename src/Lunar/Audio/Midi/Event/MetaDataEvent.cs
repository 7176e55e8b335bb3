namespace Lunar.Audio.Midi.Event {
    /**
     * 
     * @brief	Class for MetaDataEvents
     * 
     */

    public class MetaDataEvent : MetaEvent {
        /// <summary>
        /// The payload array is stored as passed, not copied. Data1 carries the meta type and Data2
        /// is always 0.
        /// </summary>
        private byte[] mdata;

        /**
         * 
         * @brief	Constructor
         * @param	delta	Delta time since last event in the track
         * @param	status	Status of the message
         * @param	metaId	Meta-event type
         * 
         */

        public MetaDataEvent(int delta, byte status, byte metaId, byte[] data) : base(delta, status, metaId, 0) { mdata = data; }

        /**
         * @brief	Data field
         * @return	Data field
         */

        public byte[] Data { get { return mdata; } }
    }
}
