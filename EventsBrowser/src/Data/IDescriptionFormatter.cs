/*
 * Declares where a description is placed and in which form, and how a DRow becomes description
 * text.
 */
using DLibCommon.Row;
namespace EventsBrowser.Data
{
    public enum DescriptionPositions
    {
        /// <summary>
        /// None is -1, so Off starts at 0.
        /// </summary>
        None = -1,
        Off,
        Right,
        Bottom
    }
    public enum DescriptionType
    {
        General,
        Fields,
        Xml
    }

    public interface IDescriptionFormatter
    {
        string FormatDescription(DRow row);
        string FormatXmlDataDescription(DRow row);
    }
}
