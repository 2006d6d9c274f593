/*
 * Holds two static strings that are set once when the type is initialized.
 */
namespace msclr
{
    internal struct _detail_class
    {
        public struct dummy_struct
        {
            public static readonly string dummy_string;

            static dummy_struct()
            {
                dummy_string = "";
            }
        }

        public static string _safe_false;
        public static string _safe_true;

        /// <summary>
        /// Reading dummy_string first runs the nested static constructor, so _safe_true is non-null
        /// while _safe_false is null.
        /// </summary>
        static _detail_class()
        {
            _detail_class._safe_true = _detail_class.dummy_struct.dummy_string;
            _detail_class._safe_false = null;
        }
    }
}
