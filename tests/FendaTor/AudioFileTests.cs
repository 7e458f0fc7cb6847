/*
 * Tests the recorded full force player and the WAV reader it uses. WavWrite builds a small 16-bit
 * PCM file at 8000 Hz in the temp folder, and Wait polls a condition for up to five seconds. The
 * player test attaches a simulated wheel and queries its WHEEL and FULL_FORCE interfaces. It then
 * plays a shipped clip and stops it, and plays a one-chunk clip that it copies into Effects beside
 * the exe. The reader tests check scaling, rate and duration for mono files, and refusal of stereo
 * files.
 */
using System;
using System.IO;
using System.Threading;
using FendaTor;
using WelmeniaJalnerioSdkDll;
using Xunit;

namespace Tests.FendaTor
{
    /// <summary>
    /// Job: full force test. FSForceFeedbackTest starts FSUtilCplFFBTests.StartRecordedFullForce
    /// with a clip of Effects\ beside the exe: 16-bit mono WAV files that FSUtilAudioFile turns
    /// into samples from -1 to 1, queued on the base's full force interface.
    /// </summary>
    [Collection("SDK stand-in")]
    public class AudioFileTests
    {
        private static string WavWrite(short channels, short[] samples)
        {
            string path = Path.Combine(Path.GetTempPath(), "FendaTorTest_" + Guid.NewGuid().ToString("N") + ".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // Two bytes per 16-bit sample, so 80 samples give a 160-byte data chunk.
                int dataSize = samples.Length * 2;
                w.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                // The RIFF size counts everything after its own 8 bytes: 4 for WAVE, 24 for the
                // fmt chunk and its header, 8 for the data header, then the samples.
                w.Write(36 + dataSize);
                w.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                // A 16-byte fmt chunk with format 1, plain PCM; BinaryWriter writes little-endian
                // as WAV expects.
                w.Write(16);
                w.Write((short)1);
                w.Write(channels);
                w.Write(8000);
                // Byte rate is rate times 2 bytes times channels, so 16000 for mono.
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

        private static bool Wait(Func<bool> Condition)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (!Condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(5);
            }
            // The condition is checked once more after the loop, so it still counts if it turned
            // true just as time ran out.
            return Condition();
        }

        [Fact]
        public void FullForceClipIsQueuedOnTheFullForceInterfaceUntilStopped()
        {
            SimulatedDevices.Attach("Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD");
            int error = 0;
            IntPtr hDevice = JalnerioSdkLibAdapter.FSEnumerateInstance2(@"\\?\hid#vid_0eb7&pid_0020", ref error);
            IntPtr pCmdWheel = IntPtr.Zero;
            IntPtr pCmdWheelFullForce = IntPtr.Zero;
            JalnerioSdkLibAdapter.FSDeviceQueryInterface(hDevice, JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL, ref pCmdWheel);
            JalnerioSdkLibAdapter.FSDeviceQueryInterface(hDevice, JalnerioSdkLibAdapter.FS_INTERFACETYPE.FULL_FORCE, ref pCmdWheelFullForce);

            Assert.False(FSUtilCplFFBTests.StartRecordedFullForce(pCmdWheel, pCmdWheelFullForce, "Missing.wav"));
            Assert.True(FSUtilCplFFBTests.StartRecordedFullForce(pCmdWheel, pCmdWheelFullForce, "RoadTexture.wav"));
            // Playback is asynchronous, so the test waits until playing is reported and samples
            // are buffered.
            Assert.True(Wait(() => FSUtilCplFFBTests.IsFullForcePlaying() && JalnerioSdkLibAdapter.FSFfGetBufferedSampleCount(pCmdWheelFullForce) > 0));

            FSUtilCplFFBTests.StopPlayFullForce();
            Assert.True(Wait(() => !FSUtilCplFFBTests.IsFullForcePlaying()));
            Assert.Equal(0, JalnerioSdkLibAdapter.FSFfGetBufferedSampleCount(pCmdWheelFullForce));

            // A clip of exactly one 100 ms chunk (800 samples at 8 kHz) is played too.
            string oneChunk = Path.Combine(Path.GetDirectoryName(typeof(FSUtilCplFFBTests).Assembly.Location), "Effects", "OneChunk.wav");
            // 800 zero samples at 8000 Hz last exactly 100 ms; the file is written to temp first
            // and then copied over any earlier OneChunk.wav.
            string clip = WavWrite(1, new short[800]);
            File.Copy(clip, oneChunk, true);
            File.Delete(clip);
            Assert.True(FSUtilCplFFBTests.StartRecordedFullForce(pCmdWheel, pCmdWheelFullForce, "OneChunk.wav"));
            bool queued = Wait(() => JalnerioSdkLibAdapter.FSFfGetBufferedSampleCount(pCmdWheelFullForce) > 0);
            // The player is stopped and the clip deleted before asserting, so a failed check
            // leaves neither playback running nor the file in Effects.
            FSUtilCplFFBTests.StopPlayFullForce();
            File.Delete(oneChunk);
            Assert.True(queued);
            Assert.True(Wait(() => !FSUtilCplFFBTests.IsFullForcePlaying()));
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
            // The expected values match a division by 32768: 16384 gives 0.5 and -32768 gives
            // -1.0.
            Assert.Equal(0.5f, data[1]);
            Assert.Equal(-1.0f, data[2]);
            Assert.Equal(8000, audio.GetSampleRate());
            // 80 samples at 8000 Hz last 10 ms.
            Assert.Equal(10, audio.GetDurationMs());
            File.Delete(path);
        }

        [Fact]
        public void StereoWavIsRefused()
        {
            string path = WavWrite(2, new short[8]);

            // The array starts non-null so the test can show that a refusal sets it to null.
            float[] data = new float[1];
            string error;
            Assert.False(new FSUtilAudioFile(path).ReadAudioData(ref data, out error));
            Assert.Null(data);
            Assert.Equal("Only mono files are supported (1 channel)", error);
            File.Delete(path);
        }
    }
}
