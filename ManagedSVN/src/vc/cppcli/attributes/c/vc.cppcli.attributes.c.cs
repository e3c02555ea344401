/*
 * Declares a repeatable assembly-level attribute whose constructor ignores its string argument,
 * which stays only as metadata.
 */
using System;

namespace vc.cppcli.attributes.c
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string _) {/*no-op*/}
    }
}
