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
        private byte[] d;
        private int p;

        public int Division { get; private set; }
        public MidiEvent[][] Tracks { get; private set; }

        public MidiFile(string path) {
            d = File.ReadAllBytes(path);
            p = 10;
            Tracks = new MidiEvent[ReadInt(2)][];
            Division = ReadInt(2);
            p = 8 + ReadIntAt(4, 4);
            for(int t = 0; t < Tracks.Length; t++) {
                p += 4;
                int end = ReadInt(4) + p;
                Tracks[t] = ReadTrack(end);
                p = end;
            }
            d = null;
        }

        private MidiEvent[] ReadTrack(int end) {
            List<MidiEvent> events = new List<MidiEvent>();
            byte running = 0;
            while(p < end) {
                int delta = ReadVarInt();
                byte status = d[p] >= 0x80 ? d[p++] : running;
                if(status < 0xF0) {
                    running = status;
                    byte data1 = d[p++];
                    int cmd = status & 0xF0;
                    byte data2 = (cmd == 0xC0 || cmd == 0xD0) ? (byte)0 : d[p++];
                    events.Add(new MidiEvent(delta, status, data1, data2));
                } else if(status == 0xFF) {
                    byte type = d[p++];
                    byte[] data = ReadData();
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
                    throw new InvalidDataException("Unexpected status " + status.ToString("X2"));
                }
            }
            return events.ToArray();
        }

        private byte[] ReadData() {
            int length = ReadVarInt();
            byte[] data = new byte[length];
            Array.Copy(d, p, data, 0, length);
            p += length;
            return data;
        }

        private int ReadVarInt() {
            int value = 0;
            byte b;
            do {
                b = d[p++];
                value = (value << 7) | (b & 0x7F);
            } while((b & 0x80) != 0);
            return value;
        }

        private int ReadIntAt(int at, int bytes) {
            int value = 0;
            for(int i = 0; i < bytes; i++)
                value = (value << 8) | d[at + i];
            return value;
        }

        private int ReadInt(int bytes) {
            int value = ReadIntAt(p, bytes);
            p += bytes;
            return value;
        }
    }
}
