/*
 * Loads mono audio samples from a file into a float array and keeps the sample rate, sample count
 * and duration for the getters. The constructor only stores the path, so ReadAudioData must run
 * before the getters return anything but zero. The reader is chosen from the lowercased path. A
 * text file holds one number per line and is taken as 16000 Hz. A RIFF/WAVE file must hold 16-bit
 * mono data, which is scaled to -1.0 up to just under 1.0. Failure comes back as false plus a
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FendaTor
{
    //---------------------------------------------------------------------------------------------------------------
    // FSUtilAudioFile handles .TXT and .WAV audio files
    //---------------------------------------------------------------------------------------------------------------
    public class FSUtilAudioFile
    {
        /// <summary>
        /// Taken from the fmt chunk for WAV input and fixed at 16000 for text input; it is also the
        /// divisor for the duration.
        /// </summary>
        int m_nSampleRate;
        /// <summary>
        /// Only the WAV reader sets this, so it stays zero after a text file is read.
        /// </summary>
        int m_nBitsPerSample;
        /// <summary>
        /// Frames of audio: data bytes over block align for WAV, lines for text.
        /// </summary>
        int m_nSamplesCount;
        /// <summary>
        /// The raw RIFF size field from the header, which counts the bytes after the first eight
        /// rather than the whole file.
        /// </summary>
        int m_nFileSize;
        int m_nDurationMs;
        string m_sFileName;

        //------------------------------------------------------------------------------------------------
        // Get Sample rate in Hz
        //------------------------------------------------------------------------------------------------
        public int GetSampleRate()
        {
            return this.m_nSampleRate;
        }

        //------------------------------------------------------------------------------------------------
        // Get bits per sample
        //------------------------------------------------------------------------------------------------
        public int GetBitsPerSample()
        {
            return this.m_nBitsPerSample;
        }

        //------------------------------------------------------------------------------------------------
        // Get number of samples
        //------------------------------------------------------------------------------------------------
        public int GetSampesCount()
        {
            return this.m_nSamplesCount;
        }

        //------------------------------------------------------------------------------------------------
        // Get file size in bytes
        //------------------------------------------------------------------------------------------------
        public int GetFileSize()
        {
            return this.m_nFileSize;
        }

        //------------------------------------------------------------------------------------------------
        // Get duration in milliseconds
        //------------------------------------------------------------------------------------------------
        public int GetDurationMs()
        {
            return this.m_nDurationMs;
        }

        //------------------------------------------------------------------------------------------------
        // Get file path and name
        //------------------------------------------------------------------------------------------------
        public string GetFileName()
        {
            return this.m_sFileName;
        }

        //------------------------------------------------------------------------------------------------
        // Constructor
        //------------------------------------------------------------------------------------------------
        public FSUtilAudioFile(string fileName)
        {
            // Only stores the path; nothing is opened or checked until ReadAudioData.
            m_sFileName = fileName;
        }

        //------------------------------------------------------------------------------------------------
        // Read audio samples from audio file
        //------------------------------------------------------------------------------------------------
        public bool ReadAudioData(ref float[] audioData, out string errorMsg)
        {
            // The type test is a substring match on the lowercased path, with .txt checked first,
            // so a path like clip.txt.wav goes to the text reader.
            string lowerFileName = m_sFileName.ToLower();
            float[] outAudioData = null;
            string outErrorMsg;
            bool isOK = false;

            if (lowerFileName.Contains(".txt"))
            {
                isOK = ReadTXTData(ref outAudioData, out outErrorMsg);
            }
            else if (lowerFileName.Contains(".wav"))
            {
                isOK = ReadWAVData(ref outAudioData, out outErrorMsg);
            }
            else
            {
                outErrorMsg = "Unsupported file extentsion (only .TXT and .WAV are allowed)";
            }

            audioData = outAudioData;
            errorMsg = outErrorMsg;

            return isOK;
        }

        //------------------------------------------------------------------------------------------------
        // Read TXT data
        //------------------------------------------------------------------------------------------------
        private bool ReadTXTData(ref float[] audioData, out string errorMsg)
        {
            // Left empty on success, whereas the WAV reader leaves null.
            errorMsg = "";

            try
            {
                // Lines are read to end of file; an empty or non-numeric line makes float.Parse
                // throw, which fails the whole read through the catch.
                StreamReader sr = new StreamReader(m_sFileName);
                List <float> samples = new List<float>();
                string strLine;
                while ((strLine = sr.ReadLine()) != null)
                {
                    // Invariant culture, so a decimal point is expected whatever the system
                    // locale, e.g. 0.25 or -1e-3.
                    samples.Add( float.Parse(strLine, System.Globalization.CultureInfo.InvariantCulture) );
                }
                audioData = new float[samples.Count];
                samples.CopyTo(audioData, 0);
                // Text has no header, so the rate is assumed; e.g. 48000 lines give 48000 * 1000 /
                // 16000 = 3000 ms. The long cast keeps count * 1000 from overflowing int.
                m_nSampleRate = 16000;
                m_nSamplesCount = samples.Count;
                m_nDurationMs = (int)((long)samples.Count * 1000 / m_nSampleRate);
                sr.Close();
            }   
            catch (Exception exc)
            {
                // The exception text becomes the caller's message, and fields already set keep
                // their values.
                errorMsg = exc.Message.ToString();
                return false;
            }

            return true;
        }

        //------------------------------------------------------------------------------------------------
        // Read WAV data and convert to float[] format
        //------------------------------------------------------------------------------------------------
        private bool ReadWAVData(ref float[] audioData, out string errorMsg)
        {
            bool isOK = false;
            errorMsg = null;

            // The header is read in fixed order: RIFF, size, WAVE, a fmt chunk that must come
            // next, then a data chunk right after it. Each failed check jumps to FnExit with isOK
            // still false.
            try
            {
                //Opens the file
                BinaryReader reader = new BinaryReader(File.OpenRead(m_sFileName));

                //"RIFF" chunk descriptor
                byte[] RIFFHeader = reader.ReadBytes(4);
                if (Encoding.ASCII.GetString(RIFFHeader) != "RIFF")
                {
                    errorMsg = "Wrong file format";
                    goto FnExit;
                }

                m_nFileSize = reader.ReadInt32();
                byte[] fileTypeHeader = reader.ReadBytes(4);
                if (Encoding.ASCII.GetString(fileTypeHeader) != "WAVE")
                {
                    errorMsg = "Wrong file type";
                    goto FnExit;
                }

                byte[] fmtChunkHeader = reader.ReadBytes(4);
                if (Encoding.ASCII.GetString(fmtChunkHeader) != "fmt ")
                {
                    errorMsg = "No file information data found";
                    goto FnExit;
                }

                int fmtChunkSize = reader.ReadInt32();
                int audioFormat = reader.ReadInt16();
                int numChannels = reader.ReadInt16();
                m_nSampleRate = reader.ReadInt32();
                // Skips the byte-rate field; duration is worked out from sample count and rate
                // instead.
                reader.BaseStream.Position += 4;
                int blockAlign = reader.ReadInt16();
                m_nBitsPerSample = reader.ReadInt16();

                // Checked before format and channels, so a file failing several checks reports bit
                // depth first.
                if (m_nBitsPerSample != 16)
                {
                    errorMsg = "Only 16-bit sample depth is supported";
                    goto FnExit;
                }

                //Valid formats are 1, -1, -2 and -3
                if (audioFormat != 1 && audioFormat != -1 && audioFormat != -2 && audioFormat != -3)
                {
                    errorMsg = "Unknown file format";
                    goto FnExit;
                }

                //For now we only support mono.
                if (numChannels != 1)
                {
                    errorMsg = "Only mono files are supported (1 channel)";
                    goto FnExit;
                }

                // A longer fmt chunk carries a 16-bit extra-size field and that many bytes; a
                // plain 16-byte chunk has neither, so the next four bytes are already the next
                // chunk ID.
                if (fmtChunkSize >= 18)
                {
                    //Skip over the rest of the chunk
                    int fmtExtraSize = reader.ReadInt16();
                    reader.BaseStream.Position += fmtExtraSize;
                }

                //Now look for the "data" chunk 
                byte[] dataChunkHeader = reader.ReadBytes(4);
                // Only a data chunk directly after fmt is accepted; any other chunk in between,
                // such as LIST, ends here.
                if (Encoding.ASCII.GetString(dataChunkHeader) != "data")
                {
                    errorMsg = "Data chunk not found";
                    goto FnExit;
                }

                //Read the size of the data
                int dataSize = reader.ReadInt32();
                // Block align is bytes per frame, 2 for 16-bit mono, so a 32000-byte chunk gives
                // 16000 samples, which is 1000 ms at 16000 Hz. A zero block align or rate throws
                // and ends in the catch.
                m_nSamplesCount = dataSize / blockAlign;
                m_nDurationMs = (int)((long)m_nSamplesCount * 1000 / m_nSampleRate);

                //Read the data
                byte[] byteArray = reader.ReadBytes(dataSize);
                // If the file ends early, byteArray is shorter than dataSize and the copy below
                // throws, ending in the catch.
                int bytesPerSample = m_nBitsPerSample / 8;
                int totalSampleNumbers = dataSize / bytesPerSample;
                float[] floatArray = null;

                switch (m_nBitsPerSample)
                {
                    case 32:
                        floatArray = new float[totalSampleNumbers];
                        Buffer.BlockCopy(byteArray, 0, floatArray, 0, dataSize);
                        break;

                    case 64:
                        double[] doubleArray = new double[totalSampleNumbers];
                        Buffer.BlockCopy(byteArray, 0, doubleArray, 0, dataSize);
                        floatArray = Array.ConvertAll(doubleArray, e => (float)e);
                        break;

                    // The bytes are copied as shorts and divided by 32768, e.g. -32768 becomes
                    // -1.0 and 16384 becomes 0.5.
                    case 16:
                        Int16[] intArray = new Int16[totalSampleNumbers];
                        Buffer.BlockCopy(byteArray, 0, intArray, 0, dataSize);
                        floatArray = Array.ConvertAll(intArray, e => e / 32768f);
                        break;
                }

                if (floatArray != null)
                {
                    audioData = floatArray;
                    isOK = true;
                }
                else
                {
                    errorMsg = "Unable to convert data";
                    goto FnExit;
                }

            // Every check failure and the normal path meet here so the reader is closed.
            FnExit:
                reader.Close();
            }
            catch
            {
                // Any exception, such as a missing file or a truncated header, gets this fixed
                // text and its own detail is dropped.
                errorMsg = "Failed to open or to read a file";
                return false;
            }

            return isOK;
        }
    }
}
