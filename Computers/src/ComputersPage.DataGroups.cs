/*
 * Holds plain data records for the computers page: one pairs a computer's id and name with a group
 * name, selection state, licence type and description, and the other pairs a server name and
 * computer id with a group name, state and integer type. Both are simple property bags with no
 * validation, so any value, including null strings, is stored as given.
 */
using System;
using System.ComponentModel;
using System.Resources;
using CalvaTro;
using CalvaTro.UI;

using System.DirectoryServices;


using System.Security.Principal;
using System.Runtime.InteropServices;

using Computers.Data;

namespace Computers
{
    /// <summary>
    /// Page for the computers maintenance.
    /// </summary>
    public partial class ComputersPage : PageControl
    {
        /// <summary>
        /// Empty static constructor; no shared state is set up here.
        /// </summary>
        static ComputersPage()
        {
        }
    }
    
    /// <summary>
    /// Each property reads or writes its own backing field directly, with no checks or change
    /// notification.
    /// </summary>
    internal class ComputerDataGroup
    {
        private Guid computerId;
        private String computerName;
        private String groupName;
        /// <summary>
        /// A new record starts with State false until a caller sets it.
        /// </summary>
        private bool state = false;
        private String licType;
        private String description;

        public String Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public String ComputerName
        {
            set { this.computerName = value; }
            get { return this.computerName; }
        }

        public Guid ComputerId
        {
            set { this.computerId = value; }
            get { return this.computerId; }
        }

        public String GroupName
        {
            set { this.groupName = value; }
            get { return this.groupName; }
        }

        public bool State
        {
            set { this.state = value; }
            get { return this.state; }
        }

        public String LicType
        {
            set { this.licType = value; }
            get { return this.licType; }
        }
    }

    /// <summary>
    /// Same shape as the computer record, but with a server name and an integer Type in place of
    /// licence type and description.
    /// </summary>
    internal class SqlServerDataGroup
    {
        private Guid computerId;
        private String serverName;
        private String groupName;
        private bool state = false;
        /// <summary>
        /// Type starts at 0 until a caller assigns another value.
        /// </summary>
        private int type = 0;

        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public String ServerName
        {
            set { this.serverName = value; }
            get { return this.serverName; }
        }

        public Guid ComputerId
        {
            set { this.computerId = value; }
            get { return this.computerId; }
        }

        public String GroupName
        {
            set { this.groupName = value; }
            get { return this.groupName; }
        }

        public bool State
        {
            set { this.state = value; }
            get { return this.state; }
        }
    }

}
