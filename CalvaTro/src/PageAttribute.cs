using System;

namespace CalvaTro
{
    /// <summary>
    /// Marks the PageControl a page DLL offers as a page (a tab of the main window);
    /// PluginLoaderService creates the first public type so marked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PageAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks the PageControl a DLL offers as a page part, shown inside a composite page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PagePartAttribute : Attribute
    {
    }
}
