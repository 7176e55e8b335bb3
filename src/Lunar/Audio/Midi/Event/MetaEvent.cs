using System;

namespace Lunar.Audio.Midi.Event {
    /// <summary>
    /// A meta event keeps its status byte in the low byte and its meta type in Data1. Channel is -1
    /// because it belongs to no channel, and Command returns the whole status byte instead of the
    /// high nibble.
    /// </summary>
    public class MetaEvent : MidiEvent {
        /**
        * 
        * @brief	Constructor
        * @param	delta	Delta time since last event in the track
        * @param	status	Status of the message
        * @param	data1	First byte of the message
        * @param	data2	Second byte of the message
        * 
        */

        public MetaEvent(int delta, byte status, byte data1, byte data2) : base(delta, status, data1, data2) { }

        /**
        * @brief	Channel of the event
        * @return	-1
        */

        override public int Channel { get { return -1; } }

        /**
        * @brief	Command of the event
        * @return	Command of the event
        */

        override public int Command { get { return message & 0xFF; } }

        /**
        * @brief	Meta-event type
        * @return	Meta-event type
        */

        public int MetaStatus { get { return Data1; } }

        /**
        * 
        * @brief	Converts the parameters of the MetaEvent to a string
        * @return	String containing the parameters of this MetaEvent
        * 
        */

        public override string ToString() {
            String s = "MetaEvent: ";
            s += Enum.GetName(typeof(MetaEventTypeEnum), Data1);
            return s;
        }
    }
}
