/*
 * A fixed-capacity ring of floats shared between the synthesizer, which writes, and the audio
 * callback, which reads. Every operation takes the same lock. Write stores only what fits in the
 * free space and Read returns at most what is stored; both split the copy in two when it crosses
 * the end of the array, and both return the count actually moved.
 */
using System;

namespace Lunar.Audio.Core {
	public class CircularBuffer {
		readonly float[] buffer;
		readonly object lockObject;
		int writePosition;
		int readPosition;
		int sampleCount;

		public CircularBuffer(int size) {
			buffer = new float[size];
			lockObject = new object();
		}

		public int Write(float[] data) {
			lock(lockObject) {
				int nwritten = 0;
				int nsamples = data.Length;
				//if more than existing space write available space
				if(nsamples > (buffer.Length - sampleCount))
					nsamples = buffer.Length - sampleCount;

				//compute first part, up to the end of the circular buffer
				int firstPart = Math.Min(buffer.Length - writePosition, nsamples);
				Array.Copy(data, 0, buffer, writePosition, firstPart);
				writePosition += firstPart;
				writePosition %= buffer.Length;
				nwritten += firstPart;

				//do rest of write after wraping around
				if(nwritten < nsamples) {
					// The wrapped part starts at index 0. For example, with capacity 8,
					// writePosition 6 and 5 samples, two samples go to 6..7, then three go to
					// 0..2, leaving writePosition at 3.
					Array.Copy(data, nwritten, buffer, writePosition, (nsamples - nwritten));
					writePosition += nsamples - nwritten;
					nwritten = nsamples;
				}

				sampleCount += nwritten;
				return nwritten;
			}
		}


		public int Read(float[] data) {
			lock(lockObject) {
				int nread = data.Length;

				// A short read fills only the front of data; the rest of data is left as it was.
				if(nread > sampleCount)
					nread = sampleCount;

				int points_read = 0;
				int firstPart = Math.Min(buffer.Length - readPosition, nread);
				Array.Copy(buffer, readPosition, data, 0, firstPart);
				points_read += firstPart;
				readPosition += firstPart;
				readPosition %= buffer.Length;
				if(points_read < nread) {
					Array.Copy(buffer, readPosition, data, points_read, nread - points_read);
					readPosition += nread - points_read;
					points_read = nread;
				}

				sampleCount -= points_read;
				return points_read;
			}
		}

		public int MaxLength {
			get {
				return buffer.Length;
			}
		}

		public int Count {
			get {
				lock(lockObject) {
					return sampleCount;
				}
			}
		}

		/// <summary>
		/// Only the positions and count are cleared; the old samples stay in the array and are
		/// simply overwritten later.
		/// </summary>
		public void Reset() {
			lock(lockObject) {
				sampleCount = 0;
				readPosition = 0;
				writePosition = 0;
			}
		}
	}
}
