using System;
using System.Threading;

namespace MiscUtils.Sync
{
    /// <summary>
    /// A named mutex that programs sharing a file take around each access: WaitOne also takes a
    /// mutex its last holder left without releasing it, Release releases only what this object
    /// holds, so it may stand in a finally block whether WaitOne ran or not.
    /// </summary>
    public class SafeMutex
    {
        private readonly Mutex mutex;
        private bool owned;

        public SafeMutex(string name)
        {
            mutex = new Mutex(false, name);
        }

        public bool WaitOne()
        {
            try
            {
                owned = mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                owned = true;
            }
            return owned;
        }

        public void Release()
        {
            if (owned)
            {
                owned = false;
                mutex.ReleaseMutex();
            }
            mutex.Close();
        }
    }
}
