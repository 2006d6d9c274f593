using System;
using System.Data.SqlClient;

namespace MSSqlConnector
{
    /// <summary>
    /// Represents the information needed to connect to a compatible server.
    /// </summary>
    public class ConnectionInfo
    {
        /// <summary>
        /// Name of the instance of the server.
        /// </summary>
        public string ServerInstance { get; set; }

        /// <summary>
        /// If WindowsAuthentication should be used.
        /// </summary>
        public bool UseWindowsAuthentication { get; set; }

        /// <summary>
        /// Username to use for connections.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password for the username.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Creates a new connection string with the provided information.
        /// </summary>
        /// <returns>The connection string.</returns>
        public string CreateConnectionString()
        {
            string connString;

            // With password login, the builder quotes any ';' or '=' in the values so they cannot
            // split into extra keywords; null values become empty strings.
            if (UseWindowsAuthentication == false)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = ServerInstance ?? string.Empty;
                builder.UserID = Username ?? string.Empty;
                builder.Password = Password ?? string.Empty;
                connString = builder.ConnectionString;
            }
            else
            {
                // The Windows branch formats the raw instance name into the string, so it gets
                // none of the quoting the builder applies above.
                connString = String.Format("Data Source={0};Integrated Security=SSPI;", ServerInstance);
            }

            return connString;
        }
    }
}
