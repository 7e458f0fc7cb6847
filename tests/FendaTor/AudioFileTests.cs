using System;
using System.IO;
using FendaTor;
using Xunit;

namespace Tests.FendaTor
{
    /// <summary>
    /// Job: full force test. The effect clips are 16-bit mono WAV files that FSUtilAudioFile turns
    /// into samples from -1 to 1.
    /// </summary>
    public class AudioFileTests
    {
        private static string WavWrite(short channels, short[] samples)
        {
            string path = Path.Combine(Path.GetTempPath(), "FendaTorTest_" + Guid.NewGuid().ToString("N") + ".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                int dataSize = samples.Length * 2;
                w.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                w.Write(36 + dataSize);
                w.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                w.Write(16);
                w.Write((short)1);
                w.Write(channels);
                w.Write(8000);
                w.Write(8000 * 2 * channels);
                w.Write((short)(2 * channels));
                w.Write((short)16);
                w.Write(new[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a' });
                w.Write(dataSize);
                foreach (short s in samples)
                {
                    w.Write(s);
                }
            }
            return path;
        }

        [Fact]
        public void MonoWavIsReadAsScaledSamples()
        {
            short[] samples = new short[80];
            samples[1] = 16384;
            samples[2] = -32768;
            string path = WavWrite(1, samples);

            FSUtilAudioFile audio = new FSUtilAudioFile(path);
            float[] data = null;
            string error;
            Assert.True(audio.ReadAudioData(ref data, out error), error);

            Assert.Equal(80, data.Length);
            Assert.Equal(0.5f, data[1]);
            Assert.Equal(-1.0f, data[2]);
            Assert.Equal(8000, audio.GetSampleRate());
            Assert.Equal(10, audio.GetDurationMs());
            File.Delete(path);
        }

        [Fact]
        public void StereoWavIsRefused()
        {
            string path = WavWrite(2, new short[8]);

            float[] data = new float[1];
            string error;
            Assert.False(new FSUtilAudioFile(path).ReadAudioData(ref data, out error));
            Assert.Null(data);
            Assert.Equal("Only mono files are supported (1 channel)", error);
            File.Delete(path);
        }
    }
}
