/*
 * Declares an attribute with no data, usable only as a marker.
 */
namespace landetro.NSM.Attributes
{
    
    public class SkipDumpAttribute : System.Attribute
    {
        public SkipDumpAttribute()
        { 
        }
    }
}
