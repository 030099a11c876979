/*
 * Derives from StringResources and adds only a public parameterless constructor that calls the
 * base one.
 */
using MiviLor.Resources;

namespace MiviLor.Resources
{
    public class AccountEditorStringResourceWrapper : StringResources
    {
        public AccountEditorStringResourceWrapper() : base() { }
    }
}
