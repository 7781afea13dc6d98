/*
 * Marker attribute for classes; it carries no fields or settings of its own.
 */
using System;

namespace DynamicMusic.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class Il2cppRegisterableAttribute : Attribute { }
}
