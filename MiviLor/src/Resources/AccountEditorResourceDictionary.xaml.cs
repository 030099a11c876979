/*
 * Declares the partial class with an empty public parameterless constructor.
 */
namespace MiviLor.Resources;

public partial class AccountEditorResourceDictionary
{
    public AccountEditorResourceDictionary()
    {
    }
}
