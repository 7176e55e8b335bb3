using UnityEngine;
using System;
using System.Text;
using System.Collections;
using Lunar;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lunar.MIDI;

/* Music Library
 * =============
 * 
 * This file contains the classes and language constructs that support playing music.
 * It's sort of a silly thing to do in code, but I made all this stuff up so don't hate!
 * My goal here was to be able to write a song in a couple lines of code.
 */

namespace Lunar.Music {
	//---------------------------------------------------------------------------------------
	public class MusicTheory
	{
		public MusicTheory ()
		{
		}
		//---------------------------------------------------------------------------------------
		public static string GetScaleTypeIntervals( MusicalScaleType type ) {
			// Six semitone steps per scale, written as digits. The seventh degree's return to the
			// root is implied.
			switch(type) {
				case MusicalScaleType.Major:
				return "221222";
				case MusicalScaleType.Minor:
				return "212212";
				case MusicalScaleType.HarmonicMinor:
				return "212213";
				case MusicalScaleType.MelodicMinor:
				return "212222";
			default:
				return null;
			}
		}

		public static string GetToneName( MusicalTone tone )
		{
			switch( tone )
			{
				case MusicalTone.A:
					return "A";
				case MusicalTone.ASharp:
					return "A#";
				case MusicalTone.B:
					return "B";
				case MusicalTone.C:
					return "C";
				case MusicalTone.CSharp:
					return "C#";
				case MusicalTone.D:
					return "D";
				case MusicalTone.DSharp:
					return "D#";
				case MusicalTone.E:
					return "E";
				case MusicalTone.F:
					return "F";
				case MusicalTone.FSharp:
					return "F#";
				case MusicalTone.G:
					return "G";
				case MusicalTone.GSharp:
					return "G#";
				default:
					return "??";
			}
		}
		
		//--------------------------------------------------------------------------
		public static MusicalTone AddIntervalToTone( MusicalTone tone, int interval ) {
			int result = (int)(tone) + interval;
			// Wraps into 0 to 11. A negative result from a negative interval is not wrapped by %.
			result = result % 12;
			return (MusicalTone)result;
		}
		//--------------------------------------------------------------------------
		public static MusicalDegree AddIntervalToDegree( MusicalDegree degree, int interval ) {
			int result = (int)degree;
			result += interval;
			result = result % (int)(MusicalDegree.VII+1);
			return (MusicalDegree)result;
		}
	}
	
	// Represnts a collections of three tones that repreent a major or minor chord
	public class MusicalChordTones
	{
		private List<MusicalTone> tones = new List<MusicalTone>();
		public MusicalChordTones( List<MusicalTone> tones ) {
			this.tones = tones;	
		}
		public MusicalTone Root { get { return tones[0]; } }
		public MusicalTone Third { get { return tones[1]; } }
		public MusicalTone Fifth { get { return tones[2]; } }
		/// <summary>
		/// An index past the chord size moves up an octave. For example, index 4 on a 3-tone chord
		/// gives the Third with octave 1.
		/// </summary>
		public MusicalTone GetTone( int index, out int octave ) { octave = index / tones.Count; return tones[index % tones.Count]; }
		public IEnumerable<MusicalTone> Tones { get { return tones; } }
		public int ToneCount { get { return tones.Count; } }
	}
	
	// Defines the collection of tones that create a Musical Scale
	public class MusicalScale
	{
		public MusicalScale( MusicalTone root, MusicalScaleType type ) {
			this.root = root;
			this.type = type;
			
			Build( root, type );
		}
		
		public override string ToString ()
		{
			string name = MusicUtils.ToneName( root );
			if(type != MusicalScaleType.Major) name += "m";
			return name;
		}
		
		// Setup to the 'W' followed by many 'H' pattern for a Major scale
		public void Build( MusicalTone root, MusicalScaleType type ) {
			string intervals = MusicTheory.GetScaleTypeIntervals( type );
			
			// The key is composed of accidentals that we can use..
			_scale = new List<MusicalTone>();
			_scale.Add(root);
			
			MusicalTone lastTone = root;
			for(int i = 0; i < intervals.Length; ++i ) {
				char step = intervals[ i ];
				int interval;
				// Both letter notation (H/W) and digit notation are accepted; a digit is its number
				// of semitones. Any other character adds a step of 0.
				if(step == 'H' || step == '1') interval = 1;
				else if(step == 'W' || step == '2') interval = 2;
				else if(char.IsDigit(step)) interval = step - '0';
				else interval = 0; // Who Knows?
				
				lastTone = MusicTheory.AddIntervalToTone( lastTone, interval );
				_scale.Add(lastTone);
			}
			
			// The root is appended again as the octave, giving 8 entries, so degree VII stays in
			// range.
			_scale.Add(root);
		}
		public MusicalChordTones GetChordFromDegree( MusicalDegree degree ) {
			// A triad of the degree plus the 3rd and 5th scale steps above it, wrapping past VII.
			return new MusicalChordTones( new List<MusicalTone>() { 
					GetToneFromDegree( degree ),
					GetToneFromDegree( MusicTheory.AddIntervalToDegree( degree , 2 ) ),
					GetToneFromDegree( MusicTheory.AddIntervalToDegree( degree , 4 ) ),
				} );
		}
		
		public MusicalDegree GetDegreeFromTone( MusicalTone tone, out int accidentInterval ) {
			accidentInterval = 0;
			for(int i = (int)MusicalDegree.I; i <= (int)MusicalDegree.VII; ++i ) {
				if(GetToneFromDegree( (MusicalDegree)i ) == tone) return (MusicalDegree)i;
			} 
			return MusicalDegree.I;
		}
		
		public MusicalTone GetToneFromDegree( MusicalDegree degree ) {
			return _scale[(int)degree];
		}
		
		protected MusicalTone root;
		protected MusicalScaleType type;
		protected List<MusicalTone> _scale;
	}
	
	// Provides a home for a value that is intended to change, and allows storage of its original state
	public struct Range<T> {
		public T start;
		public T end;
		
		public Range( T value ) {
			this.start = value;
			this.end = value;
		}
	}
	
	// Defines a single bar in a song
	public class MusicBar
	{
		// Track consecutive bars if they use the same musical pattern
		public MusicBar previous;
		public MusicBar next;
		
		// Creates a music bar with a specific scale and chord, which is static for the duration fo the bar
		public MusicBar( MusicalScale key, MusicalDegree chord, int tempo, float volume = 1.0f ) {
			this.key = key;
			this.chord = chord;
			this.tempo = new Range<int>( tempo );
			this.volume = new Range<float>( volume );
			
			this.offset = new Range<uint>(0);
		}
		
		public override string ToString ()
		{
			return chord.ToString();
		}
		
		// Each Track is given a pattern or pattern generator to play its bar
		public void SetPattern( SongTrack track, MusicalPatternGenerator patternGenerator ) {
			// Each track holds one generator per bar. Setting it again replaces the earlier one.
			generators[ track ] = patternGenerator;
		}
		
		public MusicalPatternGenerator GetPattern( SongTrack track ) {
			if(generators.ContainsKey(track)) {
				return generators[ track ];
			}
			return null;
		}
		
		// Generate full length pattern from pattern descriptions
		public Dictionary<SongTrack,MusicalPattern> Generate() {
			Dictionary<SongTrack,MusicalPattern> result = new Dictionary<SongTrack, MusicalPattern>();
			
			int tempo = this.tempo.start;
			
			foreach(var generatorKVP in generators) {
				// Find out how many sequential (and prior) bars match this type of generator
				int sameGeneratorInSequence = 0;
				MusicBar lastBar = this.previous;
				while(lastBar != null) {
					if(!lastBar.generators.ContainsKey(generatorKVP.Key)) break;
					var otherGenerator = lastBar.generators[generatorKVP.Key];
					// Runs are matched by generator type, not by instance, so fresh instances of
					// the same class continue a run.
					if(otherGenerator.GetType() != generatorKVP.Value.GetType()) break;
					
					sameGeneratorInSequence++;
					
					lastBar = lastBar.previous;
				}
				
				// The run length is counted before the active check, so muted tracks still count
				// toward a run.
				if(generatorKVP.Key.active == false) continue;
				
				generatorKVP.Value.octave = generatorKVP.Key.octave;
				
				var change = new MusicalPatternGenerator.BarChange();
				change.index = sameGeneratorInSequence;
				change.started = sameGeneratorInSequence == 0;
				change.finished = (sameGeneratorInSequence % 4) >= 3;
				// This compares the tones of the two bars' chords, whichever key objects they hold.
				change.chordChanged = this.previous != null && !this.previous.key.GetChordFromDegree( this.previous.chord ).Tones.SequenceEqual( key.GetChordFromDegree( chord ).Tones );
				
				var pattern = generatorKVP.Value.Generate(key, chord, change);
				result.Add ( generatorKVP.Key, pattern );
			}
			
			return result;
		}
		
		// Played by SongSection.Play
		public void Play( MIDIStreamer engine, ref uint offset ) {
			var results = Generate();
			
			// Channels start at 1 after the first increment. Only 16 tracks are played and the
			// rest are dropped.
			byte channelNumber = 0;
			
			int tempo = this.tempo.start;
			foreach(var result in results) {
				channelNumber++;
				if( channelNumber > 16 ) break;
				
				if(result.Key.isPercussion == false) {
					engine.SetInstrument( channelNumber, result.Key.instrument );
				}
				engine.PlayPattern( result.Value, channelNumber, tempo, offset, this.volume.start );
			}
			// Each bar advances the timeline by 4 beats at this bar's starting tempo, in
			// milliseconds.
			offset += (uint)(MusicUtils.BeatDurationInMilisecond( tempo ) * 4);
		}
		
		public Range<int> tempo;
		public Range<float> volume;
		
		public MusicalScale key;
		public MusicalDegree chord;
		
		public int positionX;
		
		public Range<uint> offset;
		
		private Dictionary<SongTrack,MusicalPatternGenerator> generators = new Dictionary<SongTrack, MusicalPatternGenerator>();
		
	}
	
	// Defines a single track within a song. Tracks purely provide context for part generation. Its just an instrument.
	public class SongTrack
	{
		public SongTrack() {
			isPercussion = true;
			active = true;
			octave = 3;
		}

		public SongTrack( Instrument instrument, int octave )
		{
			this.instrument = instrument;
			this.isPercussion = false;
			this.active = true;
			this.octave = octave;
		}
		
		public override string ToString()
		{
			if(isPercussion) return "Percussion";
			
			return instrument.ToString();
		}
		
		public Lunar.MIDI.Instrument instrument;
		public bool isPercussion;
		public int octave;
		public bool active;
	}
	
	// Defines a collection of bards that can exist within a song, and in the future, can play sequentially, or at once
	public class SongSection
	{
		public SongSection( string name ) {
			this.name = name;
		}
		
		public IEnumerable<MusicBar> Bars { get { return bars; } }
		public int BarCount { get { return bars.Count; } }
			
		/// <summary>
		/// With a tempo of 0, the bar inherits the previous bar's end tempo, or 120 for the first
		/// bar. Volume always inherits.
		/// </summary>
		public MusicBar AddBar( MusicalScale key, MusicalDegree chord, int tempo = 0 ) {
			MusicBar last = null;
			if(bars.Count > 0) {
				last = bars[ bars.Count - 1 ];
			}
			
			if(tempo == 0) {
				if(last != null) tempo = last.tempo.end;
				else tempo = 120;
			}
			float volume;
			if(last != null) {
				volume = last.volume.end;
			} else volume = 1.0f;
			
			MusicBar newBar = new MusicBar( key, chord, tempo, volume );
			bars.Add( newBar );
			if( last != null) {
				last.next = newBar;
			}
			newBar.previous = last;
			
			return newBar;
		}
		
		public void Play(MIDIStreamer engine, ref uint offset) {
			// Throws on a section with no bars.
			MusicBar last = bars [ BarCount - 1 ];
			MusicBar curBar = bars [ 0 ];
			
			for(;;) {
				curBar.offset.start = offset;
				curBar.Play( engine, ref offset );
				curBar.offset.end = offset;
				if(curBar == last ) break;
				
				curBar = curBar.next;
			}
		}
		
		public string name;
		
		private List<MusicBar> bars = new List<MusicBar>();
	}
	
	public class SongOrder 
	{
		public SongOrder( SongSection section ) {
			this.section = section;
			this.offset = new Range<uint>();
		}
		
		public SongSection section;
		public int positionX;
		public Range<uint> offset;
	}
	
	// Represents a collection of music tracks, sections of pattern, and an written order
	// Responsible for playing itself, by coordinating sections, bars and tracks. Before playing
	// each bar it generates its patterns.
	public class Song
	{
		public Song(string name = null) {
			if(string.IsNullOrEmpty(name)) name = "untitled";
			this.name = name;
		}
		
		public IEnumerable<SongTrack> Tracks { get { return tracks; } }
		public IEnumerable<SongSection> Sections { get { return sections; } }
		public int SectionCount { get { return sections.Count; } }
		public IEnumerable<SongOrder> Order { get { return songOrder; } }
		public int TrackCount { get { return tracks.Count; } }
		
		public SongTrack AddTrack( Instrument instrument, int octave ) {
			SongTrack newTrack = new SongTrack( instrument, octave );
			tracks.Add( newTrack );
			return newTrack;
		}
		public SongTrack AddPercussionTrack() {
			SongTrack newTrack = new SongTrack();
			tracks.Add( newTrack );
			return newTrack;
		}
		
		public SongSection AddSection( string name ) {
			SongSection newSection = new SongSection( name );
			sections.Add(newSection);
			return(newSection);
		}
		public SongSection GetOrder( int index ) {
			if(index < 0 || index >= songOrder.Count) return(null);
			return songOrder[ index ].section;
		}
		
		public void SetOrder( SongSection section, int index ) {
			if(index == songOrder.Count) {
				songOrder.Add ( new SongOrder(section) );
			} else if(index >= 0 && index < songOrder.Count ) {
				songOrder[ index ].section = section;
			}
		}

		// Queues every section in order on the streamer, and optionally restarts once the song has ended
		public void Play(MIDIStreamer engine, bool loop = true) {
			engine.Stop();
			
			int i = 0;
			uint offset = 0;
			
			for(;;) {
				// Throws when no order has been set.
				SongOrder order = songOrder[ i ];
				SongSection section = order.section; 
				
				order.offset.start = offset;
				
				section.Play( engine, ref offset );
				
				order.offset.end = offset;
		
				if(i == songOrder.Count - 1) break;
				++i;
			}

			engine.Start();
			
			if(loop) {
				// When the streamer reaches the end offset it replays the song, which queues
				// everything again from offset 0.
				engine.SetCallback( offset, delegate() { this.Play(engine, true); } ); 
			}
		}
		
		public void PlaySection(MIDIStreamer engine, SongSection section ) {
			engine.Stop();
			
			uint offset = 0;
			section.Play( engine, ref offset );
			
			engine.Start();
			
			engine.SetCallback( offset, delegate() { this.PlaySection(engine,section); });
		}
		
		public IEnumerable<string> SectionNames() {
			foreach(var section in sections) {
				yield return section.name;
			}
		}
		public SongSection FindSection( string name ) {
			foreach(var section in sections) {
				if(section.name.Equals(name) == true ) {
					return section;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Writes a MIDI variable-length quantity, 7 bits per byte, most significant byte first.
		/// Every byte except the last has bit 7 set. For example, 200 is written as 0x81 0x48. The
		/// value must fit in 28 bits, because varBytes is a 32-bit uint.
		/// </summary>
		private void WriteVarInt( BinaryWriter file, uint val)
		{
			uint varBytes = (byte) ( val & 0x7f );
			var curVal = val;
			for(;;) {
			
			    curVal >>= 7;
			    if ( curVal <= 0 ) {
			        break;
				}
				varBytes <<= 8;
				varBytes |= ( (curVal&0x7f) | 0x80 );
			}
			
			for(;;)
			{
				byte b = (byte)(varBytes);
			
				file.Write(b);
		
				if((varBytes & 0x80) != 0) {
					varBytes >>= 8;
				} else break;
			}
		}
		
		// Writes a single MIDI event
		private bool ExportEvent( BinaryWriter file, uint timestamp, uint data, int bytes ) {
			// Variable length encode the time stamp
			WriteVarInt( file, timestamp );
			
			// Write the data bytes
			var b = BitConverter.GetBytes( data );
			
			// GetBytes is little-endian on the usual platforms, so the lowest byte of data is
			// written first.
			for(int i = 0; i < bytes; i++) {
				file.Write(b[i]);
			}
			
			return true;
		}
		
		private static uint swapEndianness(uint x)
		{
		    return ((x & 0x000000ff) << 24) +
		           ((x & 0x0000ff00) << 8) +
		           ((x & 0x00ff0000) >> 8) +
		           ((x & 0xff000000) >> 24);
		}

		private static ushort swapEndianness(ushort x)
		{
			byte left = (byte)(x & 0xff);
			byte right = (byte)((x>>8) & 0xff);
		    return (ushort)((left<<8) + right);
		}
		
		private void ExportString( BinaryWriter file, byte typeID, string text ) {
			// Textual metadata goes first
			ExportEvent( file, 0, MIDIStreamer.MIDIEvent_Text( typeID ), 2 );
			// Length and bytes are one byte per char, so only 8-bit characters survive.
			WriteVarInt( file, (uint) text.Length );
			foreach(var c in text) // Why write the characters in a joined binary? Stringe.
			{
				file.Write( (byte)c );
			}
		}
		
		public byte[] ExportTrack( SongTrack track, byte channel) {
			using(var ms = new MemoryStream()) {
			
				using(var file = new BinaryWriter(ms)) {
					MIDIStreamer dummy = new MIDIStreamer(null);
					
					ExportString( file, (byte)MIDIMetaTextType.TrackName, track.ToString() );
					
					if(track.isPercussion == false) {
						byte instrument = (byte)track.instrument;
						ExportEvent( file, 0, MIDIStreamer.MIDIEvent_SetInstrument( channel, instrument ), 2 );
					}
						
					uint lastTimestamp = 0;
					
					for(int i = 0; i < songOrder.Count; ++i) {
						SongOrder order = songOrder[ i ];
						
						foreach(MusicBar bar in order.section.Bars) {
							
							var curTempo = bar.tempo.start;
							
							var results = bar.Generate();
							
							if(results.ContainsKey(track)) {
								var pattern = results[ track ];
								// Events are collected on a streamer with no output, then sorted
								// and written as deltas, since patterns from different bars may
								// interleave.
								dummy.PlayPattern( pattern, channel, curTempo, lastTimestamp, 1);
							}
								
							lastTimestamp += (uint)(MusicUtils.BeatDurationInMilisecond( curTempo ) * 4 );
						}
					} 
					
					dummy.SortEvents();
					
					lastTimestamp = 0;
					foreach(var pair in dummy.Events) {
						// MIDI stores time since the previous event, not absolute time.
						int deltaTime = (int)(pair.timestamp - lastTimestamp);
						lastTimestamp = pair.timestamp;
						
						ExportEvent( file, (uint)deltaTime, pair.data, pair.bytes );
					}
					
					dummy.ClearEvents();
					
					// Finish your track
					ExportEvent( file, 0, MIDIStreamer.MIDIEvent_EndOfTrack(), 3);
				}
				ms.Flush();
				return ms.ToArray();
			}
		}
		
		private byte[] ExportMetadata() {
			using(var ms = new MemoryStream()) {
				using(var file = new BinaryWriter(ms)) 
				{
					MIDIStreamer dummy = new MIDIStreamer(null);
					
					MusicBar theBar = null;
					
					foreach(SongOrder order in songOrder) {
						foreach(MusicBar bar in order.section.Bars) {
							theBar = bar;
							break;
						}
						break;
					}
					
					ExportString( file, (byte)MIDIMetaTextType.TrackName, name );

					ExportEvent( file, 0, MIDIStreamer.MIDIEvent_Tempo(), 3 );			
					
					// The tempo meta event takes microseconds per beat as 3 big-endian bytes. For
					// example, 120 BPM gives 500 ms, which is 500000 µs. Only the first bar's
					// tempo is written, and the song needs at least one bar.
					int microSecondsPerBeat = MusicUtils.BeatDurationInMilisecond( theBar.tempo.start ) * 1000;
					
					var tempoBytes = BitConverter.GetBytes( microSecondsPerBeat );
					
					file.Write( tempoBytes[2] );
					file.Write( tempoBytes[1] );
					file.Write( tempoBytes[0] );
					
					ExportEvent( file, 0, MIDIStreamer.MIDIEvent_TimeSignature(),3 );
					
					byte numerator = (byte)4;
					// A denominator of 2 encodes a quarter note (2^2), so together with 4 this
					// gives 4/4.
					byte denomenator = (byte)2;
					byte clocksPerClick = (byte)( 24 );
					byte thirtySecondsPerQuarter = (byte)( 8 );
					
					file.Write( numerator );
					file.Write( denomenator );
					file.Write( clocksPerClick );
					file.Write( thirtySecondsPerQuarter );
					
					ExportEvent( file, 0, MIDIStreamer.MIDIEvent_EndOfTrack(),3 );
				}
				ms.Flush();
				return ms.ToArray();
			}
		}
		
		public void Export() {
			// Index Chunk
			using(var file = new BinaryWriter( File.Open( "export.mid", FileMode.Create ) ) )
			{
				var type = (ushort)(1);
				var trackCount = (ushort)( TrackCount + 1 );
				// A quarter lasts as many ticks as the tempo event's milliseconds per beat, so one
				// tick is one millisecond, the unit of the event timestamps.
				var division = (ushort)MusicUtils.BeatDurationInMilisecond( new List<MusicBar>( songOrder[ 0 ].section.Bars )[ 0 ].tempo.start ); //<< Ticks be milliseconds
				byte[] headerType = {(byte)(0x4d),(byte)(0x54),(byte)(0x68),(byte)(0x64)}; // "MThd"
				
				file.Write( headerType ); // Header Always MThd
				// MIDI header fields are big-endian, while BinaryWriter writes little-endian,
				// hence the swaps.
				file.Write( swapEndianness( (uint)0x6 ) ); // Size always an u32
				file.Write( swapEndianness( type ) ); // Type Always 1, no-BAS available as of 2014
				file.Write( swapEndianness( trackCount ) ); // Song tracks plus one for timing information
				file.Write( swapEndianness( division ) ); // Beat size in milliseconds
				
				// Now we write the tracks
				byte[] trackType = {(byte)0x4d,(byte)0x54,(byte)0x72,(byte)0x6b}; // MTrk
				
				byte[] metadataTrack = ExportMetadata();
				UInt32 metadataTrackSize = (UInt32)metadataTrack.Length;
			
				file.Write( trackType );
				file.Write( swapEndianness( metadataTrackSize ) );
				file.Write( metadataTrack );
				 
				byte trackID = 0;
				
				foreach(SongTrack track in tracks) {
					// MIDI channel equals the track index starting at 1. No channel remapping or
					// limit is applied here, unlike the 16-channel cap in Play.
					trackID++;
					byte[] trackData = ExportTrack(track,trackID);
					uint trackSize = (uint)(trackData.Length);
	
					file.Write( trackType );
					file.Write( swapEndianness( trackSize ) );
					file.Write( trackData );
				}
			}
		}
		
		public string name;
		
		private List<SongTrack> tracks = new List<SongTrack>();
		private List<SongSection> sections = new List<SongSection>();
		private List<SongOrder> songOrder = new List<SongOrder>();
	}
	// Utilities to help make converting pattens into notes playable by the rest of
	// the system!
	public class MusicUtils
	{
		public MusicUtils () {
		}
		
		public static int BeatDurationInMilisecond( int BPM ) {
			// For example, 120 BPM gives 500 ms. A BPM of 0 divides by zero.
			return (int)(1000.0f * (60.0f / BPM));
		}
		
		// This should depend on Tempo and Note Duration...
		public static float GetBeatsInDuration( MusicalPatternEvent evt ) {
			float result = 0.0f;
			switch(evt.duration) {
				case NoteDuration.Whole:
					result = 4f;
					break;
				case NoteDuration.Half:
					result = 2f;
					break;
				case NoteDuration.Quarter:
					result = 1f;
					break;
				case NoteDuration.Eight:
					result = 0.5f;
					break;
				case NoteDuration.Sixteen:
					result = 0.25f;
					break;
				case NoteDuration.ThirtyTwo:
					result = 0.125f;
					break;
				case NoteDuration.SixtyFour:
					result = 0.0625f;
					break;
			}
			
			if(evt.dotted) result *= 1.5f;
			// A tied follower's beats are added here, and following ties are added recursively.
			if(evt.triplet) result *= 0.66666666f;
			if(evt.next != null && evt.next.tied) result += GetBeatsInDuration( evt.next );
			
			return result;
		}
		
		// Twelve semitones per octave, counted from the tone's index
		public static byte GetNoteMidiValue( MusicalTone tone, int octave) {
			// This gives C as 0 only if the MusicalTone enum starts at C. The result wraps as a
			// byte above 255.
			return (byte)( (int)(tone) + octave * 12 );
		}
		
		public static string ToneName( MusicalTone tone ) {
			switch(tone) {
			case MusicalTone.A:
				return "A";
			case MusicalTone.B:
				return "B";
			case MusicalTone.C:
				return "C";
			case MusicalTone.D:
				return "D";
			case MusicalTone.E:
				return "E";
			case MusicalTone.F:
				return "F";
			case MusicalTone.G:
				return "G";
			case MusicalTone.ASharp:
				return "A#";
			case MusicalTone.CSharp:
				return "C#";
			case MusicalTone.DSharp:
				return "D#";
			case MusicalTone.FSharp:
				return "F#";
			case MusicalTone.GSharp:
				return "G#";
			default:
				return "??";
			}
		}
	}
	
}
