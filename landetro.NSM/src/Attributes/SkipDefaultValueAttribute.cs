/*
 * Marker attribute with no members, allowed at most once on a property.
 */
using System;

namespace landetro.NSM.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SkipDefaultValueAttribute : Attribute
    {
    }
}
