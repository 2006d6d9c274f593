/*
 * Keeps one description-position setting in static fields shared by all callers. It reads the
 * setting lazily from NSESMSettings and writes it back only after the setter has changed it. The
 * getter treats None as "not loaded yet", so a stored value that maps to None is reread on every
 * get.
 */
namespace EventsBrowser.Data
{
    public class DescriptionSettings
    {
        private static DescriptionPositions descriptionPosition = DescriptionPositions.None;
        private static bool isDirty = false;

        public static DescriptionPositions DescriptionPosition
        {
            get {

                // load only if not already loaded into memory
                if (descriptionPosition == DescriptionPositions.None)
                    descriptionPosition = LoadDescriptionPosition();
                return descriptionPosition; 
            }
            set 
            { 
                // Assigning None makes the next get reload the stored value in place of this one.
                descriptionPosition = value;
                isDirty = true; // changes were made
            }
        }

        public static DescriptionPositions LoadDescriptionPosition()
        {
            // The stored integer is cast straight to the enum, with no range check on the value.
            return (DescriptionPositions)NSESMSettings.NSAdvancedSettings.NSEventBrowsers.O_EventBrowsers.DescriptionLocation;
        }

        /// <summary>
        /// Save current description positioning backing object
        /// </summary>
        public static void SaveDescriptionPosition()
        {
            try
            {
                if (isDirty)
                {
                    // The flag is cleared before the write, so if the write throws, the change is
                    // not retried on the next call.
                    isDirty = false; // reset dirty tracking
                    NSESMSettings.NSAdvancedSettings.NSEventBrowsers.O_EventBrowsers.DescriptionLocation = (int)descriptionPosition;
                }
            }
            catch
            {
                // no need to log this
            }
        }
    }
}
