/*
 * Carries one export update to a listener: the message-and-progress constructor is used for
 * progress steps and the type constructor for the final outcome, and neither constructor sets the
 * other's properties.
 */
using System;

namespace EventsBrowser.Data
{
    public class StatusNotification
    {
        public StatusNotificationType StatusType
        {
            get;
            set;
        }        

        public string MainMessage{get;set;}
        public string Message { get; set; }
        public int Progress { get; set; }

        public StatusNotification(string message, int progress)
        {
            Message = message;
            Progress = progress;
        }

        public StatusNotification(string mainMessage, StatusNotificationType type)
        {
            MainMessage = mainMessage;
            StatusType = type;
        }
    }    
}
