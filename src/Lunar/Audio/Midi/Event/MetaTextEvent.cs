namespace Lunar.Audio.Midi.Event {
    /**
     * 
     * @brief	Class for MetaTextEvents
     * 
     */

    public class MetaTextEvent : MetaEvent {
        /// <summary>
        /// The text is kept outside the packed message. Data1 holds the meta type and Data2 is
        /// always 0.
        /// </summary>
        private string mText;

        /**
         * 
         * @brief	Constructor
         * @param	delta	Delta time since last event in the track
         * @param	status	Status of the message
         * @param	metaId	Meta-event type
         * @param	text	String contained in the event
         * 
         */

        public MetaTextEvent(int delta, byte status, byte metaId, string text) : base(delta, status, metaId, 0) { mText = text; }

        /**
         * 
         * @brief	String of the meta-event
         * @return	String of the meta-event
         * 
         */

        public string Text { get { return mText; } }
    }
}
