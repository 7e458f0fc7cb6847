using System;
using System.Threading;
using WelmeniaJalnerioSdkDll;

namespace FendaTor
{
    public class FSThreadDeviceSettingsChangedEvent : PCThreadBase
    {
        // settings update events
        public event DelegateDeviceSettingsChanged DeviceSettingsChanged;
        /// <summary>
        /// The SDK receives this event's raw handle and signals it when wheel settings change.
        /// </summary>
        AutoResetEvent m_hEventSettingsUpdate = new AutoResetEvent(false);

        FSDevice m_Device;
        AutoResetEvent m_hEventDeviceConnected = new AutoResetEvent(false);
        Boolean m_bExitRequested;

        public FSThreadDeviceSettingsChangedEvent()
        {
        }

        /// <summary>
        /// The first call starts the worker even with a null device, which then idles until a
        /// device arrives.
        /// </summary>
        public void DeviceWheelSet(FSDevice device)
        {
            if (device == m_Device)
            {
                return;
            }

            m_Device = device;

            if (IsRunning() == false)
            {
                Start();
                return;
            }

            // Only a real device wakes the worker, from either of its waits; setting null sends
            // no wake-up.
            if (IsRunning() && device != null)
            {
                // wake up event thread to start new job
                m_hEventDeviceConnected.Set();
                m_hEventSettingsUpdate.Set();
            }
        }

        //handles class want to exit
        public void ExitNow()
        {
            // The flag is set before both events are signalled, so whichever wait the worker is
            // blocked in returns into an exit check.
            m_bExitRequested = true;
            m_hEventDeviceConnected.Set();
            m_hEventSettingsUpdate.Set();
        }

        // thread logic to wait for wheel related events
        protected override void Run()
        {
            while (m_bExitRequested == false)
            {
                // Subscribes again on every pass, then blocks until the SDK or ExitNow signals.
                if (m_Device != null && m_Device.Sdk != null)
                {
                    try
                    {
                        // check if we can receive wheel settings changed event
                        if (m_Device.Sdk.DeviceSettingsChangedEventSubscribe(
                            m_hEventSettingsUpdate.SafeWaitHandle.DangerousGetHandle()) == false)
                        {
                            // A refused subscription ends the worker; a later DeviceWheelSet with
                            // another device starts it again.
                            break;
                        }

                        // device connected and event coming, wait for wheel settings changed event
                        m_hEventSettingsUpdate.WaitOne();
                    }
                    catch (Exception)
                    {
                    }
                }

                FSDevice device = m_Device;
                if (device != null)
                {
                    // Wake-ups without a reported change, such as from ExitNow, raise no
                    // notification.
                    if (device.Sdk != null && device.Sdk.HasWheelSettingsChanged())
                    {
                        if (DeviceSettingsChanged != null)
                        {
                            DeviceSettingsChanged();
                        }

                        // for CSL Wheel Rim USB and PHUB Hub takes longer to rebuild internal menu structure
                        if (device != null && (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == device.Sdk.SteeringWheelType || 
                                                 JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == device.Sdk.SteeringWheelType)
                                                 )
                        {
                            // A second notification after 500 ms lets these rims and hubs finish
                            // rebuilding their menus.
                            Thread.Sleep(500);
                            if (DeviceSettingsChanged != null)
                            {
                                DeviceSettingsChanged();
                            }
                        }
                    }
                }
                else
                {
                    // thread is running but no device to monitor for event to come
                    m_hEventDeviceConnected.WaitOne();
                }

            } // end of while scope

        }
    }
}
