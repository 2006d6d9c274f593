using System;
using System.Collections.Generic;

namespace AlerterDataProtocols
{
    /// <summary>
    /// The request of protocol "SendEmailAlert": a mail to the users of the groups named by id.
    /// </summary>
    [Serializable]
    public class SendEmailAlert
    {
        public List<Guid> GroupsIds = new List<Guid>();
        public string MessageSubject;
        public string MessageBody;
        public bool SendHtmlEmail;
    }
}
