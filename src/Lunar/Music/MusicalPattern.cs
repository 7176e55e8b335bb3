using UnityEngine;
using Lunar;
using System.Collections.Generic;
using Lunar.MIDI;

/* Patterns Library
 * ================
 * 
 * This file contains the building blocks for the pattern generators that are usable when
 * assembling a song. The 'Pattern' class represents a singular measure's length of music notes.
 * An example of a complete PatternGenerator might be:
 * 
 * 	public class AlwaysInC : MusicalPatternGenerator
	{
		public override MusicalPattern Generate( MusicalScale key, MusicalDegree chord, BarChange change )
		{
			MusicalPattern pattern = new MusicalPattern( NoteDuration.Whole );

			CreateNote( pattern, 0, MusicalTone.C, key, octave, true );
			
			return pattern;
		}
	}
 * 
 * This example material voices a measures worth of a 'long C note'.
 * 
 * A 'PatternGenerator' should instatiate a MusicalPattern, and fill it with
 * individual notes until it is finished. This pattern will be repeated so it
 * should work both on its own, and with itself.
 */

namespace Lunar.Music {
	
	/// <summary>
	/// Marks a generator class with an artist name and its GeneratorKind.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class PatternAttribute : System.Attribute {
		public PatternAttribute( string artist, GeneratorKind kind ) {
			this.artist = artist;
			this.kind = kind;
		}
		
		public string artist { get; private set; }
		public GeneratorKind kind;
	} // PatternAttribute
	
	/// <summary>
	/// Produces one bar of notes. The result is repeated, so it must loop cleanly against itself.
	/// </summary>
	public abstract class MusicalPatternGenerator {
		public int octave;
		
		/// <summary>
		/// change describes how many earlier bars in a row used the same generator type, and
		/// whether the chord changed.
		/// </summary>
		public abstract MusicalPattern Generate( MusicalScale key, MusicalDegree chord, BarChange change  );
		
		// All notes should have a random volume between .75 and .8
		public static float dynamicsForte() {
			// Every created note and hit gets a volume drawn from 0.75 to 0.8.
			return Random.Range(0.75f, 0.8f);
		}

		protected void CreatePercussion( MusicalPattern pattern, int index, Percussion kind ) {
			// GetEvent returns null for an out-of-range index, so index must be below
			// pattern.EventCount.
			MusicalPatternEvent evt = pattern.GetEvent(index);
			evt.kind = MusicalPatternEvent.Kind.Percussion;
			MusicalPatternContent content = evt.AddContent();
			content.percussion = kind;
			content.volume = dynamicsForte();
		}
		
		protected void CreateNote( MusicalPattern pattern, int index, MusicalTone tone, MusicalScale scale, int octave, bool letRing = false ) {
			MusicalPatternEvent evt = pattern.GetEvent(index);
			evt.kind = MusicalPatternEvent.Kind.Note;
			MusicalPatternContent content = evt.AddContent();
			content.tone = tone;
			content.volume = dynamicsForte();
			content.octave = octave;
			content.letRing = letRing;
		}
		
		protected void CreateChord( MusicalPattern pattern, int index, MusicalChordTones tones, MusicalScale scale, int octave, bool letRing = false ) {
			
			// Each chord tone becomes separate content on the same event, so the tones sound
			// together.
			foreach(MusicalTone tone in tones.Tones) {
				CreateNote( pattern, index, tone, scale, octave, letRing );
			}
		}
		
		protected void CreatePause( MusicalPattern pattern, int index ) {
			MusicalPatternEvent evt = pattern.GetEvent(index);
			evt.kind = MusicalPatternEvent.Kind.Pause;
		}

		/// <summary>
		/// started means this is the first bar of a run. finished is true on every fourth bar of a
		/// run (index 3, 7, …).
		/// </summary>
		public class BarChange {
			public bool started = false;
			public bool finished = false;
			public bool chordChanged = false;
			public int index;
		}
	}
	
	//-------------------------------------------------------------------------------------------
	public class MusicalPatternContent
	{
		public MusicalTone tone;
		public Percussion	percussion;
		public float volume;
		public int octave;
		public bool letRing;
		
		public void Copy( MusicalPatternContent other ) {
			this.tone = other.tone;
			this.octave = other.octave;
			this.volume = other.volume;
			this.letRing = other.letRing;
			this.percussion = other.percussion;
		}
	}
	//-------------------------------------------------------------------------------------------
	public class MusicalPatternEvent
	{
		public enum Kind {
			Note,
			Percussion,
			Pause
		}
		public Kind kind;
		private List<MusicalPatternContent> _content = new List<MusicalPatternContent>();
		public IEnumerable<MusicalPatternContent> Contents { get { return _content; } }
		public int ContentCount { get { return _content.Count; } }
		
		public NoteDuration duration;
		public bool dotted;
		public bool tied;
		public bool triplet;
		public MusicalPatternEvent next;
		
		public MusicalPatternEvent( Kind kind, NoteDuration duration, bool dotted = false, bool tied = false ) {
			this.duration = duration;
			this.dotted = dotted;
			this.tied = tied;
			this.kind = kind;
		}
		
		public MusicalPatternContent AddContent() {
			MusicalPatternContent newContent = new MusicalPatternContent();
			_content.Add(newContent);
			return newContent;
		}
		
		public MusicalPatternContent GetContent( int index ) {
			if(index < 0 || index >= _content.Count) return null;
			return _content[ index ];
		}
		
		public void Copy( MusicalPatternEvent other ) {
			this.kind = other.kind;
			this.duration = other.duration;
			this.dotted = other.dotted;
			this.tied = other.tied;
			this.triplet = other.triplet;
			
			// The content list is replaced with deep copies, so the two events share no content.
			// next is not copied.
			_content = new List<MusicalPatternContent>();
			foreach(MusicalPatternContent content in other._content) 
			{
				MusicalPatternContent newContent = new MusicalPatternContent();
				newContent.Copy(content);
				_content.Add(newContent);
			}
		}
	}
	//-------------------------------------------------------------------------------------------
	public class MusicalPattern
	{
		protected List<MusicalPatternEvent> _events = new List<MusicalPatternEvent>();
			
		/// <summary>
		/// Each duration becomes one pause slot, in order. Generators fill the slots by index.
		/// </summary>
		public MusicalPattern( List<NoteDuration> durations ) {
			foreach(NoteDuration duration in durations) {
				MusicalPatternEvent evt = new MusicalPatternEvent(MusicalPatternEvent.Kind.Pause, duration );
				_events.Add(evt);
			}
			
			FixEventOrder();
		}
		
		public MusicalPattern( NoteDuration duration ) {
			
			// We try all the cominability up to a measure of 4/4 time
			int combinability = 1;
			
			// The slot count is 2 raised to the duration enum's value. That enum's values are not
			// shown here, so how this lines up with a bar is unverified.
			for(int i = (int)duration; i > 0; i--) {
				combinability *= 2;
			}
		
			for(int i = 1; i <= combinability; i++) {
				MusicalPatternEvent evt = new MusicalPatternEvent(MusicalPatternEvent.Kind.Pause, duration );
				_events.Add(evt);
			}
			
			FixEventOrder();
		}
	
		private void FixEventOrder() {
			// Links each event to its follower. GetBeatsInDuration walks these links to add tied
			// notes, so any reordering must re-run this.
			for(int i = 0; i < this.EventCount - 1; ++i) {
				GetEvent(i).next = GetEvent(i + 1);
			}
		}
		public IEnumerable<MusicalPatternEvent> Events { get { return _events; } }
		public int EventCount { get { return _events.Count; } }
		
		public void Copy( MusicalPattern other ) {
			if(other == null) return;
			
			_events = new List<MusicalPatternEvent>();
			foreach(MusicalPatternEvent evt in other._events) 
			{
				MusicalPatternEvent newEvent = new MusicalPatternEvent( evt.kind, evt.duration, evt.dotted, evt.tied );
				newEvent.Copy(evt);
				_events.Add(newEvent);
			}
			
			FixEventOrder();
		}
		
		// This function returns the total number of beats added
		public int Split( int index ) {
			// Remember this event and subsequent events
			List<MusicalPatternEvent> subevents = new List<MusicalPatternEvent>();
			while(_events.Count > index) {
				subevents.Add( _events[index] );
				_events.RemoveAt( index );
			}
			
			MusicalPatternEvent src = subevents[ 0 ];
			int beatAdded = src.dotted ? 3 : 2;
			
			for(int i = 0; i < beatAdded; ++i ) {
				MusicalPatternEvent split = new MusicalPatternEvent(MusicalPatternEvent.Kind.Pause, NoteDuration.Eight );
				split.Copy(src);
				split.dotted = false;
				split.tied = false;
				// Adding one to the enum moves to the next shorter duration, matching the
				// Whole→SixtyFour order in GetBeatsInDuration.
				split.duration = src.duration + 1;
				_events.Add (split);
			}
			
			// Now re-append the stored events
			for(int i = 1; i < subevents.Count; ++i ) {
				_events.Add ( subevents[i] );
			}
			
			FixEventOrder();
			
			return beatAdded;
		}
		
		public MusicalPatternEvent GetEvent( int index ) {
			if(index < 0 || index >= _events.Count) return null;
			return _events[ index ];
		}
	}
}
