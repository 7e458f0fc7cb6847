/*
 * Plays recorded effects on a wheel device from background threads in two separate modes. Force
 * feedback mode parses a text file of timed 8-byte HID reports into a static list. A thread
 * replays it in a loop with the recorded gaps and sends a fixed report once stopped. Full force
 * mode loads an audio file into static sample data, and a thread streams it to the SDK in 100 ms
 * chunks, repeating the clip. In each mode a Stop method sets a flag the thread polls and clears
 * on exit. The thread holds the data lock for its whole run.
 */
using WelmeniaJalnerioSdkDll;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace FendaTor
{
    /// <summary>
    /// All state is static, so every caller shares one playback per mode.
    /// </summary>
    public sealed class FSUtilCplFFBTests
    {
        /// <summary>
        /// Marshalled as one inline 64-byte array; Value is always allocated with exactly 64 bytes
        /// here to match SizeConst.
        /// </summary>
        public struct FW_HID_COMMAND
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Value;
        }

        /// <summary>
        /// TimeInterval is an absolute time from the start of the recording in milliseconds; the
        /// replay derives each wait from consecutive values.
        /// </summary>
        public struct RECORD_WHEEL_FFB
        {
            public UInt32 TimeInterval;
            public FW_HID_COMMAND Report;
        }

        /// <summary>
        /// Filled by StartRecordedForceFeedback and emptied by the playback thread when it stops;
        /// both use it only inside a lock on the list itself.
        /// </summary>
        private static List<RECORD_WHEEL_FFB> m_ListFFBCmds = new List<RECORD_WHEEL_FFB>();

        /// <summary>
        /// One loaded clip; Clear returns it to the empty state used before loading and after
        /// playback.
        /// </summary>
        private sealed class AudioData
        {
            public int SampleRate;
            public int DurationMs;
            public List<float> SampleList = new List<float>();
            public void Clear()
            {
                this.SampleRate = 0;
                this.DurationMs = 0;
                this.SampleList.Clear();
            }
        };
        private static AudioData m_AudioData = new AudioData();

        /// <summary>
        /// Set true by the playback thread when it starts and false when it ends.
        /// </summary>
        private static bool m_IsForceFeedbackPlaying = false;
        /// <summary>
        /// Polled by the playback loop between commands and reset by the thread after its closing
        /// report, so the next playback starts unstopped.
        /// </summary>
        private static bool m_fStopPlayForceFeedback = false;

        private static bool m_IsFullForcePlaying = false;
        /// <summary>
        /// Polled by the full force loop between chunks and reset by that thread when it ends.
        /// </summary>
        private static bool m_fStopPlayFullForce = false;

        //------------------------------------------------------------------------------------------------
        // Destructor
        //------------------------------------------------------------------------------------------------
        ~FSUtilCplFFBTests()
        {
            // Stopping is only a request through the static flags, so this returns without waiting
            // for either thread.
            StopPlayForceFeedback();
            StopPlayFullForce();
        }

        //------------------------------------------------------------------------------------------------
        // Checks if Full Force playback is playing
        //------------------------------------------------------------------------------------------------
        public static bool IsFullForcePlaying()
        {
            return m_IsFullForcePlaying;
        }

        //------------------------------------------------------------------------------------------------
        // Checks if Force Feedback playback is playing
        //------------------------------------------------------------------------------------------------
        public static bool IsForceFeedbackPlaying()
        {
            return m_IsForceFeedbackPlaying;
        }

        //------------------------------------------------------------------------------------------------
        // Stops Force Feedback playback
        //------------------------------------------------------------------------------------------------
        public static void StopPlayForceFeedback()
        {
            // The flag is only set while playback runs, so a stop issued before any start cannot
            // end the next playback at once.
            if (m_IsForceFeedbackPlaying)
                m_fStopPlayForceFeedback = true;
        }

        //------------------------------------------------------------------------------------------------
        // Stops Full Force playback
        //------------------------------------------------------------------------------------------------
        public static void StopPlayFullForce()
        {
            if (m_IsFullForcePlaying)
                m_fStopPlayFullForce = true;
        }

        //------------------------------------------------------------------------------------------------
        // Start Force Feedback playback
        //------------------------------------------------------------------------------------------------
        public static bool StartRecordedForceFeedback(IntPtr pInterfaceCmdWheel, String sFileName)
        {
            if (IntPtr.Zero == pInterfaceCmdWheel)
            {
                UtilLogger.Log("FSUtilCplFFBTests::StartRecordedForceFeedback failed! IntPtr.Zero == pInterfaceCmdWheel");
                return false;
            }

            try
            {
                // If an earlier playback thread still holds this lock, the call waits here until
                // that playback has stopped.
                lock (m_ListFFBCmds)
                {
                    m_ListFFBCmds.Clear();
                    // Files are read from the Effects folder beside the running assembly.
                    StreamReader sr = new StreamReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Effects\\" + sFileName);
                    String strLine;
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        RECORD_WHEEL_FFB ffb_cmd = new RECORD_WHEEL_FFB();
                        // Each line is a time stamp minutes.seconds.milliseconds, then eight
                        // space-separated hex bytes. A short line or bad number throws, so the
                        // catch logs it and returns false, leaving the lines parsed so far in the
                        // list.
                        String[] arrDataFields = strLine.Split(' ');
                        String[] timeMarker = arrDataFields[0].Split('.');

                        // Example: 1.02.500 gives 1*60000 + 2*1000 + 500 = 62500 ms.
                        ffb_cmd.TimeInterval = 0;
                        ffb_cmd.TimeInterval += Convert.ToUInt32(timeMarker[0])*60*1000;
                        ffb_cmd.TimeInterval += Convert.ToUInt32(timeMarker[1])*1000;
                        ffb_cmd.TimeInterval += Convert.ToUInt32(timeMarker[2]);

                        ffb_cmd.Report = new FW_HID_COMMAND();
                        ffb_cmd.Report.Value = new byte[64];
                        // Only the first eight bytes come from the file; the remaining 56 stay
                        // zero.
                        ffb_cmd.Report.Value[0] = byte.Parse((String)arrDataFields.GetValue(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[1] = byte.Parse((String)arrDataFields.GetValue(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[2] = byte.Parse((String)arrDataFields.GetValue(3), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[3] = byte.Parse((String)arrDataFields.GetValue(4), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[4] = byte.Parse((String)arrDataFields.GetValue(5), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[5] = byte.Parse((String)arrDataFields.GetValue(6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[6] = byte.Parse((String)arrDataFields.GetValue(7), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        ffb_cmd.Report.Value[7] = byte.Parse((String)arrDataFields.GetValue(8), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);

                        m_ListFFBCmds.Add(ffb_cmd);
                    }
                }
                // The thread is created after the lock is released, so it can take the list lock;
                // this method returns without waiting for playback.
                Thread playHIDTestThread = new Thread(() =>
                {
                    PrivatePlayRecordedForceFeedback(pInterfaceCmdWheel);
                });
                playHIDTestThread.Start();
            }
            catch (Exception exc)
            {
                UtilLogger.Log("FSUtilCplFFBTests::StartRecordedForceFeedback exception occured! " + exc.Message.ToString());
                return false;
            }
            return true;
        }

        //------------------------------------------------------------------------------------------------
        // Private function executing Force Feedback playback in thread
        //------------------------------------------------------------------------------------------------
        private static void PrivatePlayRecordedForceFeedback(IntPtr pInterfaceCmdWheel)
        {
            if (IntPtr.Zero == pInterfaceCmdWheel)
                return;

            // Set before the lock is taken, so playing is reported even while the thread still
            // waits for a previous playback.
            m_IsForceFeedbackPlaying = true;

            RECORD_WHEEL_FFB ffb_cmd_stop = new RECORD_WHEEL_FFB();
            lock (m_ListFFBCmds)
            {
                // The last stamp carries over between passes, so the first command of a repeated
                // pass gets a zero or negative delay and is sent without waiting.
                int prevTimeInterval = 0;
                int currTimeInterval = 0;
                int nTimeDelay = 0;
                // Repeats the whole list until a stop is requested; with an empty list it keeps
                // looping with nothing to send.
                while (!m_fStopPlayForceFeedback)
                {
                    foreach (RECORD_WHEEL_FFB it in m_ListFFBCmds)
                    {
                        RECORD_WHEEL_FFB ffbcmd = it;
                        if (m_fStopPlayForceFeedback)
                            break;

                        // The delay is the difference of absolute stamps; e.g. 62500 then 62750
                        // give a 250 ms wait before the second command.
                        prevTimeInterval = currTimeInterval;
                        currTimeInterval = (int)ffbcmd.TimeInterval;
                        nTimeDelay = currTimeInterval - prevTimeInterval;

                        System.Diagnostics.Stopwatch timer = Stopwatch.StartNew();
                        // There is no wait before the first command or after a stamp of 0, since
                        // prevTimeInterval must be positive. The wait spins on the stopwatch
                        // without sleeping or checking the stop flag.
                        if (prevTimeInterval > 0 && nTimeDelay > 0)
                        {
                            while (true)
                            {
                                if (timer.ElapsedMilliseconds > nTimeDelay)
                                    break;
                            }
                        }
                        timer.Stop();

                        timer.Reset();
                        // Only reports whose third byte is 8, 11 or 12 are sent; the rest still
                        // advance the timing.
                        if (ffbcmd.Report.Value[2] == 8
                        || ffbcmd.Report.Value[2] == 11
                        || ffbcmd.Report.Value[2] == 12
                        )
                        {
                            PrivateSendHidCommand(pInterfaceCmdWheel, ffbcmd.Report);
                        }
                    }
                }

                // Emptied so the next start parses the file again; the lock is released before the
                // closing report goes out.
                m_ListFFBCmds.Clear();
            }

            // A fixed report sent once after the loop, whether or not any recorded command was
            // sent.
            ffb_cmd_stop.Report = new FW_HID_COMMAND();
            ffb_cmd_stop.Report.Value = new byte[64];
            ffb_cmd_stop.Report.Value[0] = 1;
            ffb_cmd_stop.Report.Value[1] = 3;
            ffb_cmd_stop.Report.Value[2] = 8;
            ffb_cmd_stop.Report.Value[3] = 0;
            ffb_cmd_stop.Report.Value[4] = 0;
            ffb_cmd_stop.Report.Value[5] = 0;
            ffb_cmd_stop.Report.Value[6] = 0;
            ffb_cmd_stop.Report.Value[7] = 0;
            PrivateSendHidCommand(pInterfaceCmdWheel, ffb_cmd_stop.Report);

            // Both flags are reset after the closing report, so IsForceFeedbackPlaying stays true
            // until it has been sent.
            m_IsForceFeedbackPlaying = false;
            m_fStopPlayForceFeedback = false;
        }

        //------------------------------------------------------------------------------------------------
        // Private function sending HID command to FFB wheel
        //------------------------------------------------------------------------------------------------
        private static void PrivateSendHidCommand(IntPtr pCmdWheel, FW_HID_COMMAND buffer)
        {
            if (IntPtr.Zero == pCmdWheel)
                return;

            // The SDK takes a pointer, so the struct is marshalled into a new unmanaged block of
            // Marshal.SizeOf bytes (64 for the inline array). The block is freed after the call
            // whatever the result.
            IntPtr pbuffer = IntPtr.Zero;
            pbuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FW_HID_COMMAND)));
            Marshal.StructureToPtr(buffer, pbuffer, true);
            int result = JalnerioSdkLibAdapter.FSWheelHidCommandSend(pCmdWheel, pbuffer);
            // A failed send is only logged; playback goes on with the next command.
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("FSUtilCplFFBTests::FSWheelHidCommandSend failed!");
            }
            if (pbuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pbuffer);
                pbuffer = IntPtr.Zero;
            }
        }

        //------------------------------------------------------------------------------------------------
        // Start Full Force playback from audio file
        //------------------------------------------------------------------------------------------------
        public static bool StartRecordedFullForce(IntPtr InterfaceCmdWheel, IntPtr InterfaceCmdWheelFullForce, String sFileName)
        {
            // Both handles must be non-zero, but only the full force handle is passed to the
            // playback thread.
            if (IntPtr.Zero == InterfaceCmdWheel || IntPtr.Zero == InterfaceCmdWheelFullForce)
            {
                UtilLogger.Log("FSUtilCplFFBTests::StartRecordedFullForce failed! IntPtr.Zero == InterfaceCmdWheel || InterfaceCmdWheelFullForce");
                return false;
            }

            // load sound file
            try
            {
                // Waits here if a previous full force thread still holds the clip.
                lock (m_AudioData)
                {
                    m_AudioData.Clear();
                    FSUtilAudioFile audio = new FSUtilAudioFile(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Effects\\" + sFileName);
                    float[] audioData = null;
                    String errorMsg;
                    // Success is judged by a non-empty array; otherwise the reader's message is
                    // logged and no thread starts.
                    audio.ReadAudioData(ref audioData, out errorMsg);
                    if (audioData != null && audioData.Length > 0)
                    {
                        m_AudioData.SampleRate = audio.GetSampleRate();
                        m_AudioData.DurationMs = audio.GetDurationMs();
                        foreach (float i in audioData)
                            m_AudioData.SampleList.Add(i);
                    }
                    else
                    {
                        UtilLogger.Log("FSUtilCplFFBTests::StartRecordedFullForce: no audio data - " + errorMsg);
                        return false;
                    }
                }
            }
            catch (Exception exc)
            {
                UtilLogger.Log("FSUtilCplFFBTests::StartRecordedFullForce exception occured! " + exc.Message.ToString());
                return false;
            }

            // ok - start playback
            Thread playThread = new Thread(() =>
            {
                PrivatePlayRecordedFullForce(InterfaceCmdWheelFullForce);
            });
            // Started after the lock is released so the thread can take it; this method returns at
            // once.
            playThread.Start();

            return true;
        }


        //------------------------------------------------------------------------------------------------
        // Private function executing Full Foce playback in thread
        //------------------------------------------------------------------------------------------------
        private static void PrivatePlayRecordedFullForce(IntPtr pCmdWheelFullForce)
        {
            if (IntPtr.Zero == pCmdWheelFullForce)
                return;

            // Set before the lock is taken, so playing is reported even while waiting for a
            // previous playback.
            m_IsFullForcePlaying = true;
            // Chunk length in milliseconds.
            int sampleCount = 100;

            lock (m_AudioData)
            {
                // Samples per chunk, computed once: at 16000 Hz, 16000 * 100 / 1000 = 1600
                // samples.
                int bufferSize = m_AudioData.SampleRate * sampleCount / 1000;

                while (!m_fStopPlayFullForce)
                {
                    // The clip is copied to an array again on every pass of the repeat loop.
                    int sampleListCount = m_AudioData.SampleList.Count;
                    int sampleListRate = m_AudioData.SampleRate;
                    float[] sampleListFloatArray = m_AudioData.SampleList.ToArray();

                    // Set to 10 at the start of every pass, undoing the setting of 1 made for the
                    // rest of the previous pass.
                    JalnerioSdkLibAdapter.FSFfSetSampleBufferSize(pCmdWheelFullForce, 10);

                    // power play effect
                    for (int i = 0; (i + bufferSize) <= (sampleListCount) && !m_fStopPlayFullForce; i += bufferSize)
                    {
                        // Get up to bufferSize samples and pass them to SamplePlayStart();
                        ArraySegment<float> segment = new ArraySegment<float>(sampleListFloatArray, i, bufferSize);
                        // Only whole chunks go out here. After each send the thread polls every 1
                        // ms until the SDK reports at most half a chunk buffered, e.g. 800 of 1600
                        // samples, then queues the next chunk.
                        JalnerioSdkLibAdapter.FSFfSamplePlayStart2(pCmdWheelFullForce, bufferSize, sampleListRate, segment.ToArray());
                        while (JalnerioSdkLibAdapter.FSFfGetBufferedSampleCount(pCmdWheelFullForce) > (bufferSize / 2))
                        {
                            Thread.Sleep(1);
                        } 
                    }

                    // power play rest
                    if (!m_fStopPlayFullForce)
                    {
                        // Samples left over after whole chunks: e.g. 5000 samples at 1600 per
                        // chunk give three chunks (4800) and a rest of 200. The rest is sent alone
                        // and waited on until the buffer is empty.
                        int powerPlayRest = sampleListCount % bufferSize;
                        if (powerPlayRest > 0)
                        {
                            JalnerioSdkLibAdapter.FSFfSetSampleBufferSize(pCmdWheelFullForce, 1);
                            ArraySegment<float> segment = new ArraySegment<float>(sampleListFloatArray, (sampleListCount - powerPlayRest), powerPlayRest);
                            JalnerioSdkLibAdapter.FSFfSamplePlayStart2(pCmdWheelFullForce, powerPlayRest, sampleListRate, segment.ToArray());
                            while (JalnerioSdkLibAdapter.FSFfGetBufferedSampleCount(pCmdWheelFullForce) > 0)
                            {
                                Thread.Sleep(1);
                            }
                        }
                    }
                }

                // Runs once the stop flag ends the loop; the clip is then cleared while the lock
                // is still held.
                JalnerioSdkLibAdapter.FSFfSamplePlayStop(pCmdWheelFullForce, true);
                m_AudioData.Clear();
            }
            // Flags are reset last, so IsFullForcePlaying stays true until the SDK stop call has
            // been made.
            m_IsFullForcePlaying = false;
            m_fStopPlayFullForce = false;
        }
    }
}
