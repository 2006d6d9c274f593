using CalvaTro;

namespace Computers.Data
{
    /// <summary>
    /// Connection details for one monitored computer. Username and Password start as empty strings,
    /// Computername and Domain as null, and IsSelected as false.
    /// </summary>
    public class ComputerData
    {
        private string computername;
        private MachineType type;
        private string domain;
        private string username="";
        private string password="";
        private bool isSelected;


        /// <summary>
        /// The password of the user with administrator privileges on the computer
        /// </summary>
        public string Password
        {
            set { this.password = value; }
            get { return this.password; }
        }


        /// <summary>
        /// Get ot set the username to use on the specified machine
        /// </summary>
        public string Username
        {
            set { this.username = value; }
            get { return this.username; }
        }

        public MachineType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public string Computername
        {
            get { return this.computername; }
            set { this.computername = value; }
        }

        public string Domain
        {
            get { return this.domain; }
            set { this.domain = value; }
        }

        /// <summary>
        /// A plain flag. Setting it raises no event and changes nothing else.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
            }
        }
    }
}
