namespace CalvaTro.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvaTro.Properties.Resources", typeof(Resources).Assembly);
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
        internal static System.Drawing.Bitmap _13_16x16_16m
        {
            get
            {
                object obj = ResourceManager.GetObject("13_16x16_16m", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string aeroColorTable
        {
            get
            {
                return ResourceManager.GetString("aeroColorTable", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap collapse16
        {
            get
            {
                object obj = ResourceManager.GetObject("collapse16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string DownloadNewerBuild
        {
            get
            {
                return ResourceManager.GetString("DownloadNewerBuild", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap expand16
        {
            get
            {
                object obj = ResourceManager.GetObject("expand16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static string lunaBlueColorTable
        {
            get
            {
                return ResourceManager.GetString("lunaBlueColorTable", resourceCulture);
            }
        }
        internal static string lunaOliveColorTable
        {
            get
            {
                return ResourceManager.GetString("lunaOliveColorTable", resourceCulture);
            }
        }
        internal static string lunaSilverColorTable
        {
            get
            {
                return ResourceManager.GetString("lunaSilverColorTable", resourceCulture);
            }
        }
        internal static string royaleColorTable
        {
            get
            {
                return ResourceManager.GetString("royaleColorTable", resourceCulture);
            }
        }
        internal static string zuneColorTable
        {
            get
            {
                return ResourceManager.GetString("zuneColorTable", resourceCulture);
            }
        }
    }
}
