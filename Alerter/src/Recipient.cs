using System;

namespace Alerter
{
    /// <summary>
    /// One receiver of an alert: a user's e-mail address.
    /// </summary>
    public class Recipient
    {
        private string m_address;

        public Recipient(string address)
        {
            m_address = address;
        }

        public string Address
        {
            get { return m_address; }
            set { m_address = value; }
        }
    }
}
