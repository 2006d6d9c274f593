/*
 * Runs the DNS server check. The target computer's name is resolved to its addresses, and those
 * addresses are asked one query as name servers. Each answer is turned into text and compared with
 * the comma-separated expected values under the chosen interpretation. DNSServer handles the whole
 * run and ends every path with SetEndMessage. RecordValue maps one answer record to the same text
 * form that the expected values are trimmed to, which lets the two sides be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DnsClient;
using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;

namespace landetro.NSM.Engine
{
    /// <summary>
    /// The DNS server check: asks the target computer, as DNS server, for the records of a host or
    /// domain and holds the values it returns against the expected ones.
    /// </summary>
    public class DNS : BaseEngine
    {
        /// <summary>
        /// The only instance, since the constructor is private.
        /// </summary>
        public static readonly DNS Instance = new DNS();

        private DNS()
        {
        }

        public void DNSServer(ICheckRunArguments args, CheckResult result)
        {
            DNSServer_CustomProperties props = args.AllProperties.CustomPropertiesObject as DNSServer_CustomProperties;
            ComputerInfoWrapper cw = props.GetComputerInfo(args.ComputerId);
            // A computer id that matches no known computer ends the check as failed, with the id
            // added to the message.
            if (cw == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }

            // The computer's name is resolved on this machine, and every address found is asked as
            // a DNS server.
            IPAddress[] servers = Dns.GetHostAddresses(cw.Name);
            if (servers.Length == 0)
            {
                result.SetEndMessage(false, CouldNotResolveIpAddress + ": " + cw.Name);
                return;
            }

            // Converted by member name, so every DNSRecordType value needs a QueryType member
            // spelled the same way, otherwise Enum.Parse throws.
            QueryType type = (QueryType)System.Enum.Parse(typeof(QueryType), props.DNSRecordType.ToString());
            // Caching is off so each run asks the server afresh; each try waits up to 5 seconds,
            // with 1 retry.
            LookupClient client = new LookupClient(new LookupClientOptions(servers) { UseCache = false, Timeout = TimeSpan.FromSeconds(5), Retries = 1 });
            IDnsQueryResponse response = client.Query(props.HostOrDomainToQuery, type);
            if (response.HasError)
            {
                // A failed query marks the result as errored and also as failed, with the same
                // message in both.
                result.SetErrorOcurred(response.ErrorMessage);
                result.SetEndMessage(false, response.ErrorMessage);
                return;
            }

            // Answers of types RecordValue does not handle give null and are dropped, so found
            // holds only comparable values.
            List<string> found = response.Answers.Select(RecordValue).Where(v => v != null).ToList();
            result.AddMessage(Ex.Translate("Records found: {0}", string.Join(", ", found)));
            string[] expected = (props.RecordValues ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim().TrimEnd('.')).Where(v => v.Length > 0).ToArray();

            bool success;
            // With no expected values the check passes on any answer at all and fails on none.
            if (expected.Length == 0)
                success = found.Count > 0;
            else
            {
                // Counts the expected values present in found, ignoring case; a value listed twice
                // in expected is counted twice.
                int matched = expected.Count(e => found.Contains(e, StringComparer.OrdinalIgnoreCase));
                switch (props.InterpretationType)
                {
                    case InterpretationTypes.FindAtLeastOne:
                        success = matched > 0;
                        break;
                    // Every expected value must be found and no other value returned: expected a,b
                    // and found a,b,c fails here, but passes the default branch.
                    case InterpretationTypes.FindAllNoOther:
                        success = matched == expected.Length && found.All(f => expected.Contains(f, StringComparer.OrdinalIgnoreCase));
                        break;
                    default:
                        // The default branch needs every expected value to be found and tolerates
                        // extra answers.
                        success = matched == expected.Length;
                        break;
                }
            }
            result.SetEndMessage(success, string.Join(", ", found));
        }

        /// <summary>
        /// The value of an answer as the check's values are written: an address, a name without
        /// the final dot, a text.
        /// </summary>
        private static string RecordValue(DnsClient.Protocol.DnsResourceRecord record)
        {
            // A and AAAA answers both derive from AddressRecord. Names lose their final dot to
            // match the trimmed expected values, a TXT record joins its strings with nothing
            // between them, and an SOA record gives only its MName.
            var a = record as DnsClient.Protocol.AddressRecord;
            if (a != null) return a.Address.ToString();
            var cname = record as DnsClient.Protocol.CNameRecord;
            if (cname != null) return cname.CanonicalName.Value.TrimEnd('.');
            var mx = record as DnsClient.Protocol.MxRecord;
            if (mx != null) return mx.Exchange.Value.TrimEnd('.');
            var ns = record as DnsClient.Protocol.NsRecord;
            if (ns != null) return ns.NSDName.Value.TrimEnd('.');
            var ptr = record as DnsClient.Protocol.PtrRecord;
            if (ptr != null) return ptr.PtrDomainName.Value.TrimEnd('.');
            var soa = record as DnsClient.Protocol.SoaRecord;
            if (soa != null) return soa.MName.Value.TrimEnd('.');
            var txt = record as DnsClient.Protocol.TxtRecord;
            if (txt != null) return string.Join(string.Empty, txt.Text);
            return null;
        }
    }
}
