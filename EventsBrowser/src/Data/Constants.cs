/*
 * Holds path fragments and names for locating export templates and table definitions;
 * TEMPLATEVIEWS_PATH and TABLEDEFINITION_PATH begin with a backslash so they can be appended
 * directly to a folder path.
 */
using System;

namespace EventsBrowser.Data
{
    public class Constants
    {
        public readonly static String FILTER_PATH_TEMPLATE = "{0}\\Reports\\Events\\{1}\\";
        public readonly static String TEMPLATEVIEWS_PATH = "\\Templates\\TemplatesViews\\";
        public readonly static String TABLEDEFINITION_PATH = "\\tableDefinition.xml";
        public readonly static String BASIC_TEMPLATE = "basicTemplate.xml";
        public readonly static String EVENTS_TABLE_NAME = "events";

        public Constants()
        {

        }
    }
}
