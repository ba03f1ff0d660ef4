using System;

namespace Decked.Lib.Core
{
    /// <summary>
    /// Marks a member that Lua scripts may read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AllowLuaAccessAttribute : Attribute
    {
    }
}
