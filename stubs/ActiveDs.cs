// Stand-in for Windows' ADSI type library (ActiveDs, activeds.tlb): only the interface the code
// casts LDAP values to. Here no directory answers (System.DirectoryServices finds no server), so
// no value of this type is ever handed out.
namespace ActiveDs
{
    /// <summary>
    /// A 64-bit directory value (a FILETIME such as lastLogon) in two halves.
    /// </summary>
    public interface IADsLargeInteger
    {
        int HighPart { get; set; }
        int LowPart { get; set; }
    }
}
