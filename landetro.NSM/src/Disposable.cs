/*
 * Base for classes that release resources through CleanUp and announce disposal through a Disposed
 * event. Dispose calls CleanUp once, then raises Disposed to each handler separately, logging any
 * handler's exception so the rest still run. The finalizer passes false, so CleanUp is skipped
 * there, but Disposed is still raised.
 */
using System;
using LANDETROLogLevel = GarreNo.LANDETROLogType;
using NSMLog = GarreNo.LANDETROLog;
namespace landetro.NSM
{
    public abstract class Disposable : IDisposable
    {
        [NonSerialized]
        private EventHandler _disposedHandler = null;

        public event EventHandler Disposed
        {
            add { _disposedHandler += value; }
            remove { _disposedHandler -= value; }
        }
        [NonSerialized]
        private bool _disposed = false;

        protected abstract void CleanUp();

        private void OnDisposed()
        {
            if (_disposedHandler == null) return;

            var delList = _disposedHandler.GetInvocationList();
            EventHandler handler;
            foreach (var del in delList)
            {
                try
                {
                    handler = del as EventHandler;
                    handler(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    NSMLog.LogException(ex);
                }
            }
        }

        ~Disposable()
        {
            try
            {
                this.Dispose(false);
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // SuppressFinalize after explicit disposal keeps the finalizer from raising Disposed a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed guards only CleanUp; the flag is set and Disposed is raised on every call,
        /// including after an earlier Dispose.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed && disposing)
            {
                try
                {
                    this.CleanUp();
                }
                catch (Exception ex)
                {
                    NSMLog.LogException(ex);
                }
            }

            this._disposed = true;
            this.OnDisposed();
        }
    }
}
