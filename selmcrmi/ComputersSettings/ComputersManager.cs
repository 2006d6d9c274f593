using System;
using System.Collections.Generic;

namespace selmcrmi.ComputersSettings
{
    /// <summary>
    /// The computers whose events are collected: settings object "ESM Settings.Computers", one
    /// child per computer keyed by its id, with the value Name.
    /// </summary>
    public class ComputersManager
    {
        private static DObj Computers
        {
            get { return ConfigMgr.GetObject("ESM Settings.Computers"); }
        }

        public List<ComputerInfo> GetAllComputers()
        {
            List<ComputerInfo> computers = new List<ComputerInfo>();
            foreach (KeyValuePair<string, DObj> computer in Computers.Objs)
                computers.Add(new ComputerInfo { Id = new Guid(computer.Key), Name = computer.Value.Get("Name", "") });
            return computers;
        }

        public bool HasComputers()
        {
            return Computers.Objs.Count > 0;
        }
    }

    public class ComputerInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
