using System;

namespace System.Diagnostics.CodeAnalysis
{
    // The presence of this attribute is used to inform the compiler that a member marked in its constructor argument should be
    // considered non-null.
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    internal sealed class MemberNotNullAttribute : Attribute
    {
        /// <summary>
        /// Single-member form; it stores a one-element array so Members always has the same shape.
        /// </summary>
        public MemberNotNullAttribute(string member)
        {
            Members = new[] { member };
        }

        /// <summary>
        /// Members are kept exactly as passed; no null or duplicate check is made.
        /// </summary>
        public MemberNotNullAttribute(params string[] members) => Members = members;

        public string[] Members { get; }
    }

    // The presence of this attribute is used to inform the compiler that a member marked in its constructor argument should be
    // considered non-null when a method returns true.
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    internal sealed class MemberNotNullWhenAttribute : Attribute
    {
        /// <summary>
        /// ReturnValue is the method result for which the listed members are considered non-null.
        /// </summary>
        public MemberNotNullWhenAttribute(bool returnValue, string member)
        {
            ReturnValue = returnValue;
            Members = new[] { member };
        }

        public MemberNotNullWhenAttribute(bool returnValue, params string[] members)
        {
            ReturnValue = returnValue;
            Members = members;
        }

        public bool ReturnValue { get; }

        public string[] Members { get; }
    }
}
