using System.Collections.Generic;

namespace selmcrmi.SnmpInfo
{
    /// <summary>
    /// A trap type: its enterprise OID and specific code, with a name and a description.
    /// </summary>
    public class SnmpTrapType
    {
        public string Oid { get; set; }
        public int Specific { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A named OID.
    /// </summary>
    public class SnmpOid
    {
        public string Oid { get; set; }
        public string Name { get; set; }
    }

    public class SnmpTrapTypes
    {
        private readonly Dictionary<string, SnmpTrapType> types = new Dictionary<string, SnmpTrapType>();

        public void Add(SnmpTrapType type)
        {
            types[type.Oid + "/" + type.Specific] = type;
        }

        /// <summary>
        /// null when the trap type is not known.
        /// </summary>
        public SnmpTrapType GetTrapType(string oid, int specific)
        {
            SnmpTrapType type;
            return types.TryGetValue(oid + "/" + specific, out type) ? type : null;
        }
    }

    public class SnmpOids
    {
        private readonly Dictionary<string, SnmpOid> oids = new Dictionary<string, SnmpOid>();

        public void Add(SnmpOid oid)
        {
            oids[oid.Oid] = oid;
        }

        /// <summary>
        /// null when the OID is not known.
        /// </summary>
        public SnmpOid LookupOid(string oid)
        {
            SnmpOid found;
            return oids.TryGetValue(oid, out found) ? found : null;
        }
    }

    /// <summary>
    /// The known trap types and OIDs, read once from the settings objects
    /// "ESM Settings.SNMP Trap Types" (one child per type: Oid, Specific, Name, Description) and
    /// "ESM Settings.SNMP Oids" (one child per OID: Oid, Name).
    /// </summary>
    public static class SnmpInfoMgr
    {
        private static SnmpTrapTypes cachedTypes;
        private static SnmpOids cachedOids;

        public static SnmpTrapTypes CachedTypes
        {
            get
            {
                if (cachedTypes == null)
                {
                    SnmpTrapTypes types = new SnmpTrapTypes();
                    foreach (DObj child in ConfigMgr.GetObject("ESM Settings.SNMP Trap Types").Objs.Values)
                        types.Add(new SnmpTrapType { Oid = child.Get("Oid", ""), Specific = child.Get("Specific", 0),
                            Name = child.Get("Name", ""), Description = child.Get("Description", "") });
                    cachedTypes = types;
                }
                return cachedTypes;
            }
        }

        public static SnmpOids CachedOids
        {
            get
            {
                if (cachedOids == null)
                {
                    SnmpOids oids = new SnmpOids();
                    foreach (DObj child in ConfigMgr.GetObject("ESM Settings.SNMP Oids").Objs.Values)
                        oids.Add(new SnmpOid { Oid = child.Get("Oid", ""), Name = child.Get("Name", "") });
                    cachedOids = oids;
                }
                return cachedOids;
            }
        }
    }
}
