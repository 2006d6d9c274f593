/*
 * Counts the active users of a connection to one named remote and stamps the time of each change.
 * The constructor counts as the first reference. AddReference and Release change the count
 * atomically, and IsInUse reports whether any reference remains.
 */
using System;

namespace EvtMgrs
{
    class ConnectionInfo
    {
        public DateTime lastReferenceTime;
        protected Int32 refCount;
        protected String remoteName;

        public ConnectionInfo(string _remoteName)
        {
            this.lastReferenceTime = DateTime.Now;
            this.remoteName = _remoteName;
            AddReference();
        }

        public void AddReference()
        {
            System.Threading.Interlocked.Increment(ref this.refCount);
            this.lastReferenceTime = DateTime.Now;
            LANDETROLog.LogInfo("Added reference to {0}; remaining usage ref {1}", remoteName, refCount);
        }

        public void Release()
        {
            System.Threading.Interlocked.Decrement(ref this.refCount);
            this.lastReferenceTime = DateTime.Now;
            LANDETROLog.LogInfo("Released reference to {0}; remaining usage ref {1}", remoteName, refCount);
        }

        public bool IsInUse()
        {
            // After more Release calls than references the count goes negative, and that also
            // reads as not in use.
            return this.refCount > 0;
        }

        public string RemoteName
        {
            get { return this.remoteName; }
        }

    }
}
