using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using GarreNo;

namespace CommonUtils.Computers
{
    public class Computer
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class Domain
    {
        public Domain()
        {
            Computers = new List<Computer>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Computer")]
        public List<Computer> Computers { get; set; }
    }

    /// <summary>
    /// The domains and the machines found in them, kept between sessions in a file
    /// (Data\toolcfg_computers.xml):
    /// &lt;Domains&gt;&lt;Domain Name="CORP"&gt;&lt;Computer Name="PC1" /&gt;&lt;/Domain&gt;&lt;/Domains&gt;
    /// BrowseDomain asks the network (the Windows browser service) for a domain's machines.
    /// </summary>
    [XmlRoot("Domains")]
    public class Domains
    {
        public Domains()
        {
            Items = new List<Domain>();
        }

        [XmlElement("Domain")]
        public List<Domain> Items { get; set; }

        /// <summary>
        /// The domains stored in the file; none when it is missing or unreadable.
        /// </summary>
        public static Domains LoadFromFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    using (StreamReader reader = new StreamReader(path))
                        return (Domains)new XmlSerializer(typeof(Domains)).Deserialize(reader);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot read the domains file {0}: {1}", path, ex.Message);
            }
            return new Domains();
        }

        public void SaveToFile(string path)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                    new XmlSerializer(typeof(Domains)).Serialize(writer, this);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot write the domains file {0}: {1}", path, ex.Message);
            }
        }

        public List<Computer> GetAllComputers()
        {
            List<Computer> computers = new List<Computer>();
            foreach (Domain domain in Items)
                computers.AddRange(domain.Computers);
            return computers;
        }

        /// <summary>
        /// The domain of that name, added when it is not known yet.
        /// </summary>
        public Domain GetDomain(string name)
        {
            Domain domain = Items.Find(d => string.Compare(d.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
            if (domain == null)
            {
                domain = new Domain { Name = name };
                Items.Add(domain);
            }
            return domain;
        }

        /// <summary>
        /// Asks the network for the machines of a domain (or workgroup) and keeps them as the
        /// domain's computers. Throws a Win32Exception with the system's error when the network
        /// cannot tell.
        /// </summary>
        public List<Computer> BrowseDomain(string name)
        {
            IntPtr buffer;
            int read, total, resume = 0;
            int result = NetServerEnum(null, 100, out buffer, -1, out read, out total, SV_TYPE_WORKSTATION | SV_TYPE_SERVER, name, ref resume);
            if (result != 0)
                throw new Win32Exception(result);
            Domain domain = GetDomain(name);
            domain.Computers.Clear();
            try
            {
                for (int i = 0; i < read; i++)
                {
                    SERVER_INFO_100 info = (SERVER_INFO_100)Marshal.PtrToStructure(
                        new IntPtr(buffer.ToInt64() + i * Marshal.SizeOf(typeof(SERVER_INFO_100))), typeof(SERVER_INFO_100));
                    domain.Computers.Add(new Computer { Name = info.Name });
                }
            }
            finally
            {
                NetApiBufferFree(buffer);
            }
            return domain.Computers;
        }

        private const int SV_TYPE_WORKSTATION = 0x1;
        private const int SV_TYPE_SERVER = 0x2;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVER_INFO_100
        {
            public int PlatformId;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetServerEnum(string serverName, int level, out IntPtr buffer, int prefMaxLen,
            out int entriesRead, out int totalEntries, int serverType, string domain, ref int resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);
    }
}
