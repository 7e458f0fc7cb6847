/*
 * Runs a worker loop that blocks on one auto-reset event and raises UpdateUiTuningMenu on this
 * thread each time SdkEventTuningMenuDataChanged signals it. ExitNow sets the exit flag and
 * signals the same event so that a blocked wait returns.
 */
using System;
using System.Threading;

namespace FendaTor
{
    public class FSThreadSdkEventHandler : PCThreadBase
    {
        WaitHandle[] waitHandles = new WaitHandle[] { new AutoResetEvent(false)};
 
        private bool m_bExitRequested = false;
        public event DelegateSdkEventDataArrival UpdateUiTuningMenu;

        public FSThreadSdkEventHandler()
        {
        }

        public void SdkEventTuningMenuDataChanged()
        {
            (waitHandles[0] as AutoResetEvent).Set();
        }

        public void SdkEventItmPageChanged()
        {
        }


        public void ExitNow()
        {
            // The wake from ExitNow also reaches case 0, so subscribers get one last call before
            // the flag is rechecked.
            m_bExitRequested = true;
            // signal the event, etc to get it running again
            (waitHandles[0] as AutoResetEvent).Set();
        }

        protected override void Run()
        {
            while (!m_bExitRequested)
            {
                Int32 iRetVal = WaitHandle.WaitAny(waitHandles);
                switch (iRetVal)
                {
                    case 0: UpdateUiTuningMenu?.Invoke(); break;
                }
            }
        }
    }
}
