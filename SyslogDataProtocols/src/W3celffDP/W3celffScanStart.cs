/*
 * Carries the computer name and job identifier for a scan trigger request through plain
 * properties; JobId defaults to "N/A" while ComputerName starts null.
 */
namespace W3celffDP
{
    #region Trigger Scan protocol
    public class W3celffScanStart
    {
        private string m_computerName;
        private string m_jobId;

        public W3celffScanStart()
        {
            m_jobId = "N/A";
        }

        public string ComputerName
        {
            get { return m_computerName; }
            set { m_computerName = value; }
        }

        public string JobId
        {
            get { return m_jobId; }
            set { m_jobId = value; }
        }
    }
    #endregion // Trigger Scan protocol
}
