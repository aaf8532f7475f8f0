/*
 * Declares internal attribute types in the Microsoft.CodeAnalysis and
 * System.Runtime.CompilerServices namespaces. RefSafetyRulesAttribute applies once per module and
 * stores an integer version.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute { }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version) => this.Version = version;
    }
}
