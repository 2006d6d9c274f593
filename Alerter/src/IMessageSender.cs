using System;

namespace Alerter
{
    /// <summary>
    /// Delivers an alert to its recipients; Send returns 0 when it went out, 0xFFFFFFFF when not.
    /// </summary>
    public interface IMessageSender
    {
        ulong Send(AlerterMsg message);
    }
}
