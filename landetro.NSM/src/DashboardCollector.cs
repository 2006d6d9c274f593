/*
 * Empty class with only a parameterless constructor, holding no state.
 */
#region Using Directives
#endregion

namespace landetro.NSM
{
    public class DashboardCollector
    {
        public DashboardCollector()
        {
        }
    }
}
