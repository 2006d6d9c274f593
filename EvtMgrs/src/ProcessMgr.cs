/*
 * Counts, per machine, how many scans have loaded its data, so a machine stays loaded until its
 * last scan unloads it. Names are compared without regard to case, and one lock serializes all
 * calls.
 */
using System.Collections.Generic;

namespace EvtMgrs
{
    /// <summary>
    /// The machines whose events are being scanned: the collector loads a machine's data when its
    /// scan starts and unloads it when the scan ends.
    /// </summary>
    public class ProcessMgr
    {
        private readonly Dictionary<string, int> loadedMachines = new Dictionary<string, int>();

        public void LoadDataForMachine(string _machine)
        {
            lock (loadedMachines)
            {
                int count;
                loadedMachines.TryGetValue(_machine.ToUpperInvariant(), out count);
                // For example, loading srv1 and then SRV1 gives a count of 2 under one key.
                loadedMachines[_machine.ToUpperInvariant()] = count + 1;
                LANDETROLog.LogInfo("Loaded data for machine {0}", _machine);
            }
        }

        public void UnloadDatatForMachine(string _machine)
        {
            lock (loadedMachines)
            {
                int count;
                // The entry is removed when the count would reach zero; unloading a machine that
                // was never loaded changes nothing but is still logged.
                if (loadedMachines.TryGetValue(_machine.ToUpperInvariant(), out count) && count > 1)
                    loadedMachines[_machine.ToUpperInvariant()] = count - 1;
                else
                    loadedMachines.Remove(_machine.ToUpperInvariant());
                LANDETROLog.LogInfo("Unloaded data for machine {0}", _machine);
            }
        }

        public bool IsDataLoaded(string _machine)
        {
            lock (loadedMachines)
                return loadedMachines.ContainsKey(_machine.ToUpperInvariant());
        }
    }
}
