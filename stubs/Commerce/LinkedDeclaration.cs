// The COM declarations that this stand-in compiles carry [TypeIdentifier], which makes the compiler
// treat them as embedded copies and hide them from the programs that reference this library. In
// the projects that compile such declarations, TypeIdentifier names this attribute instead (a
// global using alias in the project file), so the declarations are plain interfaces here.
using System;

namespace Commerce
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum)]
    public sealed class LinkedDeclarationAttribute : Attribute
    {
        public LinkedDeclarationAttribute()
        {
        }

        public LinkedDeclarationAttribute(string scope, string identifier)
        {
        }
    }
}
