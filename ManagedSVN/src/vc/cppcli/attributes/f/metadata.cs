/*
 * Declares an assembly attribute whose name argument is not stored, and two empty marker classes.
 */
namespace vc.cppcli.attributes.f {
    using System;
    [AttributeUsage((AttributeTargets.Assembly), AllowMultiple=true)]
    internal class CppInlineNamespaceAttribute : Attribute {
        public CppInlineNamespaceAttribute(string name) {
        }
    }
}
namespace vc.cppcli.modopts {
    internal class IsChar16_t {
    }
    internal class IsChar32_t {
    }
}
