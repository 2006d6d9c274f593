namespace Nagware.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Nagware.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static System.Drawing.Bitmap _30daytrial
        {
            get
            {
                object obj = ResourceManager.GetObject("30daytrial", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap buynow
        {
            get
            {
                object obj = ResourceManager.GetObject("buynow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string BuyNowLink
        {
            get
            {
                return ResourceManager.GetString("BuyNowLink", resourceCulture);
            }
        }
        internal static string BuyNowMessage
        {
            get
            {
                return ResourceManager.GetString("BuyNowMessage", resourceCulture);
            }
        }
        internal static string ClickHereString
        {
            get
            {
                return ResourceManager.GetString("ClickHereString", resourceCulture);
            }
        }
        internal static string DaysLeftAboutToExpire
        {
            get
            {
                return ResourceManager.GetString("DaysLeftAboutToExpire", resourceCulture);
            }
        }
        internal static string DaysLeftLicExpired
        {
            get
            {
                return ResourceManager.GetString("DaysLeftLicExpired", resourceCulture);
            }
        }
        internal static string EventSourceMessage
        {
            get
            {
                return ResourceManager.GetString("EventSourceMessage", resourceCulture);
            }
        }
        internal static string EventsTotal
        {
            get
            {
                return ResourceManager.GetString("EventsTotal", resourceCulture);
            }
        }
        internal static string EventsTotalCritical
        {
            get
            {
                return ResourceManager.GetString("EventsTotalCritical", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap extendeval
        {
            get
            {
                object obj = ResourceManager.GetObject("extendeval", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string ExtendEvalLink
        {
            get
            {
                return ResourceManager.GetString("ExtendEvalLink", resourceCulture);
            }
        }
        internal static string ExtendEvaluationMessage
        {
            get
            {
                return ResourceManager.GetString("ExtendEvaluationMessage", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap landetro_logo
        {
            get
            {
                object obj = ResourceManager.GetObject("landetro_logo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string HackedKeyDays
        {
            get
            {
                return ResourceManager.GetString("HackedKeyDays", resourceCulture);
            }
        }
        internal static string HereString
        {
            get
            {
                return ResourceManager.GetString("HereString", resourceCulture);
            }
        }
        internal static string InvalidLicense
        {
            get
            {
                return ResourceManager.GetString("InvalidLicense", resourceCulture);
            }
        }
        internal static string MessageLicAboutToExpireShort
        {
            get
            {
                return ResourceManager.GetString("MessageLicAboutToExpireShort", resourceCulture);
            }
        }
        internal static string MessageLicExpiredShort
        {
            get
            {
                return ResourceManager.GetString("MessageLicExpiredShort", resourceCulture);
            }
        }
        internal static string MessageLicExtendedAboutToExpire
        {
            get
            {
                return ResourceManager.GetString("MessageLicExtendedAboutToExpire", resourceCulture);
            }
        }
        internal static string MessageLicExtendedExpired
        {
            get
            {
                return ResourceManager.GetString("MessageLicExtendedExpired", resourceCulture);
            }
        }
        internal static string MessageLicInvalid
        {
            get
            {
                return ResourceManager.GetString("MessageLicInvalid", resourceCulture);
            }
        }
        internal static string MessageLicInvalidKey
        {
            get
            {
                return ResourceManager.GetString("MessageLicInvalidKey", resourceCulture);
            }
        }
        internal static string MessageLicResellerAboutToExpire
        {
            get
            {
                return ResourceManager.GetString("MessageLicResellerAboutToExpire", resourceCulture);
            }
        }
        internal static string MessageLicResselerExpired
        {
            get
            {
                return ResourceManager.GetString("MessageLicResselerExpired", resourceCulture);
            }
        }
        internal static string NoteString
        {
            get
            {
                return ResourceManager.GetString("NoteString", resourceCulture);
            }
        }
        internal static string StatusHackedKeyResolution
        {
            get
            {
                return ResourceManager.GetString("StatusHackedKeyResolution", resourceCulture);
            }
        }
        internal static string StatusInvalidKey
        {
            get
            {
                return ResourceManager.GetString("StatusInvalidKey", resourceCulture);
            }
        }
        internal static string StatusLicAboutToExpire
        {
            get
            {
                return ResourceManager.GetString("StatusLicAboutToExpire", resourceCulture);
            }
        }
        internal static string StatusLicExpired
        {
            get
            {
                return ResourceManager.GetString("StatusLicExpired", resourceCulture);
            }
        }
        internal static string StatusShortEvaluation
        {
            get
            {
                return ResourceManager.GetString("StatusShortEvaluation", resourceCulture);
            }
        }
        internal static string StatusSuspectKey
        {
            get
            {
                return ResourceManager.GetString("StatusSuspectKey", resourceCulture);
            }
        }
        internal static string StatusSuspectKeyResolution
        {
            get
            {
                return ResourceManager.GetString("StatusSuspectKeyResolution", resourceCulture);
            }
        }
        internal static string SuspectKeyDays
        {
            get
            {
                return ResourceManager.GetString("SuspectKeyDays", resourceCulture);
            }
        }
        internal static string TellMeMoreString
        {
            get
            {
                return ResourceManager.GetString("TellMeMoreString", resourceCulture);
            }
        }
    }
}
