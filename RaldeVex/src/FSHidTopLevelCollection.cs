/*
 * Opens one HID top-level collection for reading and turns its input reports into a device state.
 * The constructor opens the path, reads attributes and capabilities through the HID parsing calls,
 * and creates an asynchronous FileStream sized to one input report. InputReportGetBegin starts a
 * single read. Its callback GetInputReportData decodes the report into button and axis values,
 * raises the subscribed events, and starts the next read while ReceiveData or ReceiveDataRaw has a
 * subscriber. The read chain therefore stops when both lose their subscribers or a read throws,
 * and a thrown read also sets m_isDeviceValid to false. Release closes the handle and the stream.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace RaldeVex
{
    public class FSHidTopLevelCollection
    {
        /// <summary>
        /// This is null only after Release. A path that fails to open leaves a closed, invalid
        /// handle here.
        /// </summary>
        public SafeFileHandle DeviceHandle { get; private set; }

        /// <summary>
        /// Created only when the input report length is positive; otherwise it stays null, and
        /// InputReportGetBegin returns before using it.
        /// </summary>
        private FileStream m_fileStreamDeviceDataRead;

        /// <summary>
        /// Bounds both button arrays and the usages that are accepted; usages of 128 or higher are
        /// ignored.
        /// </summary>
        public const UInt16 MAX_BUTTON = 128;

        private Win32.HIDP_CAPS         Capabilities;
        private Win32.HIDD_ATTRIBUTES   DeviceAttributes;
        /// <summary>
        /// Only the first input button caps entry is kept, and its usage range drives button
        /// decoding.
        /// </summary>
        private Win32.HIDP_BUTTON_CAPS  ButtonCaps;
        /// <summary>
        /// Entries are filled for indexes 0 to NumberInputValueCaps - 1, which the value loop in
        /// GetDeviceState reads.
        /// </summary>
        private Win32.HIDP_VALUE_CAPS[] ValueCaps;
        
        /// <summary>
        /// This is an in-out count for HidP_GetUsages: capacity going in, number of usages found
        /// coming out.
        /// </summary>
        private int usageLength;
        
        public event DelegateGetDeviceState ReceiveData;
        public event DelegateGetDeviceStateRaw ReceiveDataRaw;
        public event DelegateDeviceStateChanged DeviceStateChanged;
        
        private bool[] bButtonStates = new bool[MAX_BUTTON];

        /// <summary>
        /// This state object is reused across reports and handed to ReceiveData each time.
        /// </summary>
        private Win32.DEVICE_STATE m_deviceState = new Win32.DEVICE_STATE(MAX_BUTTON);

        /// <summary>
        /// Set to false on read errors and never set back to true in this class.
        /// </summary>
        protected bool m_isDeviceValid = true;

        /// <summary>
        /// True means one HidP_GetUsages pass per report, and false means two.
        /// </summary>
        bool m_HasMultiTopLevelCollection = true;

        #region public interface

        public FSHidTopLevelCollection(string SymbolicLinkName)
        {
            // unlimited data flow, but no vendor/product infos at this stage
            if (Open(SymbolicLinkName))
            {
                // Runs only after a successful open. Otherwise the capabilities stay default with
                // a report length of 0, and InputReportGetBegin returns false.
                HidSettingsInitialize();

                // compatibility to all devices
                    m_HasMultiTopLevelCollection = FSUtil.HasTopLevelCollection2(SymbolicLinkName);
            }
        }

        #endregion

		private bool Open(string SymbolicLinkName)
		{
            DeviceHandle = null;

            // The handle is opened for reading with shared read and write access, so other handles
            // can still open the device.
            DeviceHandle = Win32.CreateFile(SymbolicLinkName
												, Win32.GENERIC_READ
												, Win32.FILE_SHARE_READ | Win32.FILE_SHARE_WRITE
												, IntPtr.Zero
                                                , Win32.OPEN_EXISTING
												, 1073741824
												, 0);

            if (DeviceHandle.IsInvalid)
			{
				// The handle is closed but kept, so DeviceHandle is invalid rather than null.
				DeviceHandle.Close();
				return false;
			}
			return true;
		}

        /// <summary>
        /// Release the file handle and terminate the asynchronous read
        /// </summary>
        internal void Release()
		{
			// close the handle
			if (DeviceHandle != null)
			{
				// The handle is nulled after closing, so a later Release skips this block and
				// GetDeviceState returns false.
				DeviceHandle.Close();
				DeviceHandle.Dispose();
				DeviceHandle.SetHandleAsInvalid();
				DeviceHandle = null;
			}

			// release collection resources
			HidSettingsRelease();
		}

        #region Assorted Private Methods

        /// <summary>
        /// If HidD_GetAttributes fails, neither the capabilities nor the read stream are set up.
        /// </summary>
        protected void HidSettingsInitialize()
		{
			// sizeof HIDD_ATTRIBUTES
			DeviceAttributes.Size = Marshal.SizeOf(DeviceAttributes);

			// Get the Vendor ID, Product ID and Version Number
			if ( ! Win32.HidD_GetAttributes( DeviceHandle, ref DeviceAttributes) )
            {
                return; // Major breakdown
            }

            // GetDeviceCapabilities already fills the Capabilities field through ref; the
            // assignment stores the same value again.
            Capabilities = this.GetDeviceCapabilities(DeviceHandle);

            // Make sure the input size is a normal size
            if (Capabilities.InputReportByteLength > 0)
			{
				// The buffer holds one report, and isAsync is true, so BeginRead completes on a
				// callback.
				m_fileStreamDeviceDataRead = new FileStream(DeviceHandle, FileAccess.Read, Capabilities.InputReportByteLength, true);
			}
		}

		protected void HidSettingsRelease()
		{
			// Release of the filestream objects
			if (m_fileStreamDeviceDataRead != null)
			{
				m_fileStreamDeviceDataRead.Close();
				m_fileStreamDeviceDataRead.Dispose();
			}
		}

		/// <summary>
		/// Gets preparsed data for the handle, reads the top-level caps into Capabilities, and
		/// unmarshals the first input button caps and every input value caps entry. The preparsed
		/// data is freed in finally even when an exception is rethrown.
		/// </summary>
		protected Win32.HIDP_CAPS GetDeviceCapabilities(SafeFileHandle hidHandle)
        {
            IntPtr lpData = new IntPtr();

            try
            {
                // ready for preparse data
                Win32.HidD_GetPreparsedData(hidHandle, ref lpData);

				// to private data
				if ( Win32.HidP_GetCaps(lpData, ref Capabilities) != 0 )
                {
					Int32 numValCaps = Capabilities.NumberInputValueCaps;
					Int32 numBtnCaps = Capabilities.NumberInputButtonCaps;

					// Each buffer is sized as count times marshaled struct size to receive the
					// native array as raw bytes.
					byte[] arrBtnCaps = new byte[numBtnCaps * Marshal.SizeOf(typeof(Win32.HIDP_BUTTON_CAPS))];
					byte[] arrValCaps = new byte[numValCaps * Marshal.SizeOf(typeof(Win32.HIDP_VALUE_CAPS))];
					ValueCaps = new Win32.HIDP_VALUE_CAPS[numValCaps * Marshal.SizeOf(typeof(Win32.HIDP_VALUE_CAPS))];
					ButtonCaps = new Win32.HIDP_BUTTON_CAPS();

                    // Only the first button caps struct is copied into native memory and read back
                    // as a structure.
                    if ( Win32.HidP_GetButtonCaps(0, arrBtnCaps, ref numBtnCaps, lpData) > 0 )
                    {
                        System.IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(ButtonCaps));
                        Marshal.Copy(arrBtnCaps, 0, ptr, Marshal.SizeOf(ButtonCaps));
                        ButtonCaps = (Win32.HIDP_BUTTON_CAPS)Marshal.PtrToStructure(ptr, typeof(Win32.HIDP_BUTTON_CAPS));
                        Marshal.FreeHGlobal(ptr);
                    }

                    // numValCaps is updated to the count actually returned, and that count bounds
                    // the loop below.
                    Win32.HidP_GetValueCaps(0, arrValCaps, ref numValCaps, lpData);

                    Int32 sizeStrValCaps = Marshal.SizeOf(typeof(Win32.HIDP_VALUE_CAPS));

					// .. Copying from ValueCaps
                    for (Int32 i = 0; i < numValCaps; i++)
                    {
                        // Entry i starts at byte i times the struct size, so with size s the entry
                        // at index 2 starts at 2s.
                        byte[] tmpArr = new byte[sizeStrValCaps];
                        Buffer.BlockCopy(arrValCaps, i * sizeStrValCaps, tmpArr, 0, sizeStrValCaps);

                        System.IntPtr ptr = Marshal.AllocHGlobal(sizeStrValCaps);
                        Marshal.Copy(tmpArr, 0, ptr, sizeStrValCaps);

                        this.ValueCaps[i] = new Win32.HIDP_VALUE_CAPS();
						this.ValueCaps[i] = (Win32.HIDP_VALUE_CAPS)Marshal.PtrToStructure(ptr, typeof(Win32.HIDP_VALUE_CAPS));

                        Marshal.FreeHGlobal(ptr);
                    }

                    // The button count comes from the usage range, so UsageMin 1 and UsageMax 16
                    // give 16.
                    this.usageLength = ButtonCaps.Range.UsageMax - this.ButtonCaps.Range.UsageMin + 1;
                }
            }
            catch(Exception ex)
            {
                // The exception is rethrown to the constructor, and finally still frees the
                // preparsed data.
                throw;
            }
            finally
            {
                if (lpData != IntPtr.Zero)
                {
                    // free internal memory
                    Win32.HidD_FreePreparsedData(lpData);
                    lpData = IntPtr.Zero;
                }
            }

            return Capabilities;
        }
        
        /// <summary>
        /// Decodes one raw report into ds. It returns false for a null or closed handle, when the
        /// preparsed data cannot be fetched, or on the first failed HID call, and values already
        /// written by then stay in ds. The preparsed data is fetched on each call and freed in
        /// finally.
        /// </summary>
        protected bool GetDeviceState(SafeFileHandle hidHandle, byte[] report, ref Win32.DEVICE_STATE ds)
        {
            short[] buttons = new short[MAX_BUTTON];
            System.IntPtr ptrPreparsedData = new IntPtr();
            Int32 IntDataValue = 0;

            try
            {
                if (hidHandle == null)
                    return false;

                if (hidHandle.IsClosed)
                    return false;

                // Cache address of preparsed data
                if (Win32.HidD_GetPreparsedData(hidHandle, ref ptrPreparsedData) == false)
                    return false;

                int maxIteration = m_HasMultiTopLevelCollection ? 1 : 2;
                // Reset on every call, because HidP_GetUsages overwrote it with the count found
                // last time.
                usageLength = ButtonCaps.Range.UsageMax - ButtonCaps.Range.UsageMin + 1;

                // Get all button usage #1
                for (int i = 0; i < maxIteration; i++)
                {
                    // A status of 0 is treated as failure. In the two-pass case, the second pass
                    // starts from the count that the first pass wrote back.
                    if (Win32.HidP_GetUsages(0, this.ButtonCaps.UsagePage, 0, buttons, ref usageLength, ptrPreparsedData, report, report.Length) == 0)
                        return false;
                }

                // Determination of switch state
                bButtonStates = new bool[MAX_BUTTON];
                // A usage maps to a slot relative to UsageMin, so with UsageMin 1 a usage of 5
                // sets index 4.
                for (int i = 0; i < usageLength; i++)
                {
                    // Zero entries and usages of MAX_BUTTON or higher are skipped.
                    if (buttons[i] != 0 && (buttons[i] < MAX_BUTTON)) // button found within MAX_BUTTON limitation
                    {
                        int indexButton = buttons[i] - ButtonCaps.Range.UsageMin;
                        bButtonStates[indexButton] = true;
                    }
                }

                // All 128 flags are copied, so the target array must have at least MAX_BUTTON
                // elements; m_deviceState is built with that size.
                Array.Copy(bButtonStates, ds.buttonState, MAX_BUTTON);

                // Get value usage
                for (int i = 0; i < Capabilities.NumberInputValueCaps; i++)
                {
                    // The value is read for the entry's UsageMin, while the switch below matches
                    // on its UsageMax. Any non-positive status stops decoding.
                    if (Win32.HidP_GetUsageValue(0, ValueCaps[i].UsagePage, 0, ValueCaps[i].Range.UsageMin, ref IntDataValue, ptrPreparsedData, report, report.Length)
                        <= 0)
                        return false;

                    // Usages not listed here are read but not stored.
                    switch (ValueCaps[i].Range.UsageMax)
                    {
                        case 0x30: ds.lAxisX = IntDataValue; break;  // X-Achse
                        case 0x31: ds.lAxisY = IntDataValue; break; // Y-Achse
                        case 0x32: ds.lAxisZ = IntDataValue; break;  // Z-Achse
                        case 0x33: ds.lAxisRx = IntDataValue; break;  // Rotation X-Achse
                        case 0x34: ds.lAxisRy = IntDataValue; break;  // Rotation Y-Achse
                        case 0x35: ds.lAxisRz = IntDataValue; break; // Rotation Z-Achse
                        case 0x36: ds.Slider = IntDataValue; break; // Slider
                        case 0x39: ds.lHat[0] = IntDataValue; break; // Point of View
                        default: break;
                    }
                }
            }
            finally
            {
                // free internal memory
                if (ptrPreparsedData != IntPtr.Zero)
                {
                    Win32.HidD_FreePreparsedData(ptrPreparsedData);
                    ptrPreparsedData = IntPtr.Zero;
                }
            }

            return true;
        }

        protected bool FlushQueue(SafeFileHandle hidHandle)
        {
            try
            {
                // Exceptions from the native call are turned into false.
                return Win32.HidD_FlushQueue(hidHandle);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        protected bool GetInputReport(SafeFileHandle hidHandle, ref byte [] inputReportBuffer)
        {
            // detect invalid handle status and quit
            if(hidHandle.IsClosed && hidHandle.IsInvalid)
            {
                return false;
            }
            
            try
            {
                // The length passed equals the buffer length.
                return Win32.HidD_GetInputReport(hidHandle, inputReportBuffer, inputReportBuffer.Length);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

		/// <summary>
		/// Starts one asynchronous read into a fresh buffer and passes that buffer as the async
		/// state to GetInputReportData. An IOException marks the device invalid but still returns
		/// true.
		/// </summary>
		public bool InputReportGetBegin()
		{
            byte[] inputReportBuffer = null;

            // error check first
            if ( Capabilities.InputReportByteLength <= 0 )
            {
                return false;
            }

            // size the read buffer
            inputReportBuffer = new byte[Capabilities.InputReportByteLength];
            if (m_fileStreamDeviceDataRead.CanRead)
			{
                try
                {
                    m_fileStreamDeviceDataRead.BeginRead(inputReportBuffer, 0, inputReportBuffer.Length, new AsyncCallback(GetInputReportData), inputReportBuffer);
                }
                catch(IOException ioEx)
                {
                    m_isDeviceValid = false;
                }
			}
			else
			{
				return false;
			}

            // Only the local reference is cleared; the pending read still holds the buffer as its
            // state.
            inputReportBuffer = null;

            return true;
        }
		
		protected void GetInputReportData(IAsyncResult ar)
		{
            byte[] inputReportBuffer = null;
			string logString = string.Empty;

			try
			{
                // copy the input report buffer
				inputReportBuffer = (byte[])ar.AsyncState;

                // EndRead rethrows errors from the read, such as a detached device, which ends the
                // chain in the catch below.
                m_fileStreamDeviceDataRead.EndRead(ar);

				// on success, begin a read operation
				if (ar.IsCompleted)
				{
					//Get data from byte
					for (int i = 0; i <= (inputReportBuffer.Length - 1); i++)
					{
						logString = logString + " " + string.Format("{0:X2} ", inputReportBuffer[i]);
					}

					// bench check
					if (GetDeviceState(this.DeviceHandle, inputReportBuffer, ref m_deviceState))
					{
						// Gets the button and value status of the controller, 
						// and execute the data reception event
						if (ReceiveData != null)
                            ReceiveData(m_deviceState);

                        // The events are raised in this order: ReceiveData, then ReceiveDataRaw,
                        // then DeviceStateChanged.
                        if (ReceiveDataRaw != null)
                            ReceiveDataRaw(ref inputReportBuffer);

                        if (DeviceStateChanged != null)
                            DeviceStateChanged();
                    }
					else
					{
						// skip this report and keep the read chain running
						if (ReceiveData != null || ReceiveDataRaw != null)
						{
							// A report that fails to decode raises no events, and the next read
							// starts right away.
							InputReportGetBegin();
						}
						return;
					}
				}
            }
            catch (Exception ex)
			{
                // kill the current read async due to unexpected exception, which typically is caused by device detach.
                // restart is executed if command cycle (appcommand) is active, or else, just sit there waiting for command queues
                m_isDeviceValid = false;
				// No new read is started after an exception.
				return;
			}

            // Memory free
            inputReportBuffer = null;

			// start a data read again
			if (ReceiveData != null || ReceiveDataRaw != null)
            {
                // A DeviceStateChanged subscriber alone does not keep the chain running.
                InputReportGetBegin();
            }
		}

        public bool IsDeviceValid
        {
            get { return m_isDeviceValid; }
        }
        #endregion
    }
}
