/*
 * Parses a Standard MIDI File from bytes that are held only while the constructor runs. The header
 * gives the track count and the ticks-per-quarter division, then each track chunk is decoded event
 * by event. One cursor, position, is advanced by ReadInt, ReadVarInt and ReadData, so every read
 * must follow file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lunar.Audio.Midi.Event;

namespace Lunar.Audio.Midi {
    /// <summary>
    /// A Standard MIDI File (type 0 or 1) read into the Midi.Event classes. Each event keeps its
    /// delta time in ticks; Division is the number of ticks per quarter note.
    /// </summary>
    public class MidiFile {
        private byte[] fileBytes;
        private int position;

        public int Division { get; private set; }
        public MidiEvent[][] Tracks { get; private set; }

        public MidiFile(string path) {
            fileBytes = File.ReadAllBytes(path);
            // 10 skips the 4-byte chunk tag, the 4-byte header length and the 2-byte format word,
            // so the next two reads are the track count and the division.
            position = 10;
            Tracks = new MidiEvent[ReadInt(2)][];
            Division = ReadInt(2);
            // The stored header length plus the 8 bytes of tag and length gives the first track's
            // start: 8 + 6 = 14 for the usual header, and a longer header is skipped.
            position = 8 + ReadIntAt(4, 4);
            for(int t = 0; t < Tracks.Length; t++) {
                position += 4;
                int end = ReadInt(4) + position;
                Tracks[t] = ReadTrack(end);
                // Resets the cursor to the end taken from the chunk's length, so the next chunk is
                // read from its own start whatever ReadTrack consumed.
                position = end;
            }
            // The reading helpers cannot be used once the bytes are released.
            fileBytes = null;
        }

        private MidiEvent[] ReadTrack(int end) {
            List<MidiEvent> events = new List<MidiEvent>();
            byte running = 0;
            while(position < end) {
                int delta = ReadVarInt();
                // A byte below 0x80 where a status is expected means running status: the last
                // channel status is reused and the byte is read as data1. For example, 90 3C 64 00
                // 3C 00 gives a second event of 0x90, 0x3C, 0x00.
                byte status = fileBytes[position] >= 0x80 ? fileBytes[position++] : running;
                if(status < 0xF0) {
                    // Only channel statuses update running status; meta and sysex events leave it
                    // unchanged.
                    running = status;
                    byte data1 = fileBytes[position++];
                    int cmd = status & 0xF0;
                    // Program Change and Channel Aftertouch carry one data byte, so data2 is
                    // stored as 0 for them.
                    byte data2 = (cmd == 0xC0 || cmd == 0xD0) ? (byte)0 : fileBytes[position++];
                    events.Add(new MidiEvent(delta, status, data1, data2));
                } else if(status == 0xFF) {
                    byte type = fileBytes[position++];
                    byte[] data = ReadData();
                    // Text types are decoded as UTF-8. Tempo is read as a 24-bit big-endian value;
                    // for example, 07 A1 20 gives 500000.
                    if(type >= 0x01 && type <= 0x07)
                        events.Add(new MetaTextEvent(delta, status, type, Encoding.UTF8.GetString(data)));
                    else if(type == 0x51)
                        events.Add(new MetaNumberEvent(delta, status, type, (data[0] << 16) | (data[1] << 8) | data[2]));
                    else
                        events.Add(new MetaDataEvent(delta, status, type, data));
                } else if(status == 0xF0 || status == 0xF7) {
                    byte[] data = ReadData();
                    events.Add(new SystemExclusiveEvent(delta, status, (short)(data.Length > 0 ? data[0] : 0), data));
                } else {
                    // Statuses from 0xF1 to 0xFE have no length rule here, so they end the parse.
                    throw new InvalidDataException("Unexpected status " + status.ToString("X2"));
                }
            }
            return events.ToArray();
        }

        private byte[] ReadData() {
            int length = ReadVarInt();
            byte[] data = new byte[length];
            Array.Copy(fileBytes, position, data, 0, length);
            position += length;
            return data;
        }

        private int ReadVarInt() {
            int value = 0;
            byte b;
            // Variable-length number: each byte gives seven bits, most significant first, and the
            // high bit is set on every byte but the last. For example, 81 48 gives (1 << 7) | 0x48
            // = 200.
            do {
                b = fileBytes[position++];
                value = (value << 7) | (b & 0x7F);
            } while((b & 0x80) != 0);
            return value;
        }

        private int ReadIntAt(int at, int bytes) {
            int value = 0;
            // Big-endian: 00 00 00 06 gives 6.
            for(int i = 0; i < bytes; i++)
                value = (value << 8) | fileBytes[at + i];
            return value;
        }

        private int ReadInt(int bytes) {
            int value = ReadIntAt(position, bytes);
            position += bytes;
            return value;
        }
    }
}
