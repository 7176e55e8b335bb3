namespace Lunar.Audio.Midi.Event {
    /**
      * 
      * @brief	Class for MetaEvents containing numerical information
      * 
      */

    public class MetaNumberEvent : MetaEvent {
        /// <summary>
        /// The number lives outside the packed message, because Data1 already holds the meta type
        /// and Data2 is fixed at 0, so a value larger than a byte stays intact.
        /// </summary>
        private int mNumber;

        /**
         * 
         * @brief	Constructor
         * @param	delta	Delta time since last event in the track
         * @param	status	Status of the message
         * @param	metaId	Meta-event type
         * @param	number	Numeric information contained in the event
         * 
         */

        public MetaNumberEvent(int delta, byte status, byte metaId, int number) : base(delta, status, metaId, 0) { mNumber = number; }

        /**
        * 
        * @brief	Value of the numerical information contained in the event
        * @return	Value of the numerical information contained in the event
        *
        */

        public int Value { get { return mNumber; } }
    }
}
