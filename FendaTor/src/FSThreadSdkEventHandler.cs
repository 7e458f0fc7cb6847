/*
 * Runs a worker loop that blocks on one auto-reset event and raises UpdateUiTuningMenu each time
 * SdkEventTuningMenuDataChanged signals it. Several signals before the worker wakes merge into a
 * single notification. ExitNow sets the exit flag before signaling, so the woken loop sees it and
 * stops; that exit wake-up still goes through case 0, so subscribers get one last call.
 */
using System;
using System.Threading;

namespace FendaTor
{
    public class FSThreadSdkEventHandler : PCThreadBase
    {
        public event DelegateSdkEventDataArrival UpdateUiTuningMenu;

        WaitHandle[] waitHandles = new WaitHandle[]
        {
            new AutoResetEvent(false),
        };

        Boolean m_bExitRequested;

        public FSThreadSdkEventHandler()
        {

        }

        public void SdkEventTuningMenuDataChanged()
        {
            ((AutoResetEvent)waitHandles[0]).Set();
        }

        public void SdkEventItmPageChanged()
        {
        }

        //handles class want to exit
        public void ExitNow()
        {
            m_bExitRequested = true;
            ((AutoResetEvent)waitHandles[0]).Set();
        }

        // thread logic to wait for wheel related events
        protected override void Run()
        {

            while (m_bExitRequested == false)
            {
                // wait for tuning menu event change
                int i;
                // With a single handle in the array, WaitAny can only return 0.
                i = WaitHandle.WaitAny(waitHandles);
                
                switch (i)
                {
                    case 0:
                    {
                        if (UpdateUiTuningMenu != null)
                        {
                                UpdateUiTuningMenu();
                        }
                        break;
                    }
                }
            }
        }
    }
}
