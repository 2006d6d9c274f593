/*
 * Relays text messages through a single process-wide instance and defines the EventArgs type that
 * carries the text. A caller passes any non-null object to RaiseNewMessage. Its ToString() text
 * goes to every NewMessage subscriber through a delegate started with BeginInvoke, so the caller
 * does not wait for the handlers.
 */
using System;
using System.Management;

namespace landetro.NSM
{
    public class MessagesEventArgs : EventArgs
    {
        string _message;

        public MessagesEventArgs(string message)
        {
            Message = message;
        }

        public string Message
        {
            get { return _message; }
            private set { _message = value; }
        }
    }

    public class ApplicationServices : Disposable
    {
        /// <summary>
        /// Single shared instance; the private constructor stops code outside the class from
        /// creating others.
        /// </summary>
        public static readonly ApplicationServices Instance = new ApplicationServices();

        private ApplicationServices()
        {
          
        }

        /// <summary>
        /// Combined delegate behind NewMessage; null while nobody is subscribed.
        /// </summary>
        EventHandler<MessagesEventArgs> _newMessageHandler = null;


        public event EventHandler<MessagesEventArgs> NewMessage
        {
            add { _newMessageHandler += value; }
            remove { _newMessageHandler -= value; }
        }

        /// <summary>
        /// The lambda reads _newMessageHandler when it runs, not when this method is called, so it
        /// sees any subscriptions added or removed in between.
        /// </summary>
        public void RaiseNewMessage(object message)
        {
            if (message == null) return;
            Action act = () =>
            {
                if (_newMessageHandler == null) return;
                _newMessageHandler(this, new MessagesEventArgs(message.ToString()));
            };
            // Started with no completion callback or state, so RaiseNewMessage returns without
            // waiting for the handlers.
            act.BeginInvoke(null, null);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr PostMessage(int hWnd, int Msg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern int FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(int hWnd, int Msg, int wParam, int lParam);

        protected override void CleanUp()
        {
          
        }
    }
}
