/*
 * Declares an internal, non-inherited method attribute that the C# nullable analysis recognizes by
 * name as marking methods that never return.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE1006
#pragma warning disable CA1034
#pragma warning disable CA1819

namespace System.Diagnostics.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    internal sealed class DoesNotReturnAttribute : Attribute
    {
    }
}
