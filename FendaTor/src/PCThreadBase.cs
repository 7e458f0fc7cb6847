/*
 * Wraps a Thread so a subclass only overrides Run. Start builds a new thread on every call and
 * passes this instance to the static ThreadFunction, which calls the virtual Run. IsRunning and
 * Wait act on the most recently started thread.
 */
using System;
using System.Linq;
using System.Threading;

namespace FendaTor
{
    public class PCThreadBase
    {
        Thread m_Thread;
        protected Boolean m_IsExitRequested;

        public PCThreadBase()
        {

        }

        public bool Start()
        {
            m_Thread = new Thread(new ParameterizedThreadStart(ThreadFunction));
            if (m_Thread == null)
            {
                return false;
            }

            m_IsExitRequested = false; // Reset exit flag before starting
            m_Thread.Start(this);
            return true;
        }

        protected virtual void Run() { }

        // Check if thread is currently running
        public bool IsRunning()
        {
            return m_Thread != null && m_Thread.IsAlive;
        }

        // Wait for thread to complete
        public bool Wait(int WaitTime = -1)
        {
            if (m_Thread == null)
            {          
                // A thread that was never started counts as already finished.
                return true;
            }

            // The default of -1 waits without limit; a positive timeout returns false if the
            // thread is still alive when it runs out.
            return m_Thread.Join(WaitTime);
        }

        static private void ThreadFunction(Object lpvParam)
        {
            PCThreadBase ThreadObj = (PCThreadBase)lpvParam;
            ThreadObj.Run();
        }
    }
}
