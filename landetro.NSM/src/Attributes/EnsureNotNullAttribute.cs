/*
 * Declares an empty, serializable marker attribute that can be applied only to properties.
 */
using System;

namespace landetro.NSM.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class EnsureNotNullAttribute : Attribute
    {
    }
}
