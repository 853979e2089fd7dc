/// <summary>
/// Exposes the native group limit, read once when the type initializes.
/// </summary>
public class pcre_cpp
{
    public pcre_cpp()
    {
    }

    public static readonly int MAX_GROUPS = pcre_cppPINVOKE.MAX_GROUPS_get();
}
