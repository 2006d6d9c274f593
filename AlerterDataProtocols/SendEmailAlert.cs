using System;
using System.Collections.Generic;

namespace AlerterDataProtocols
{
    /// <summary>
    /// The request of protocol "SendEmailAlert": a mail to the users named by id and to the users of
    /// the groups named by id, with the files to attach (paths).
    /// </summary>
    [Serializable]
    public class SendEmailAlert
    {
        public List<Guid> GroupsIds = new List<Guid>();
        public List<Guid> UsersIds = new List<Guid>();
        public string MessageSubject;
        public string MessageBody;
        public bool SendHtmlEmail;
        public List<string> FilesToAttach = new List<string>();
    }
}
