namespace UpdateCertUnits
{
    /// <summary>
    /// Marks the "custom" part of a server answer (ResultEnity&lt;T, R&gt;.custom). It has no
    /// members: the answer classes only carry what their JSON holds. 028's answer classes
    /// implement it too, so that 028's ResultEnity can carry 029's UpdateCertCustomEnity.
    /// </summary>
    public interface ICustom
    {
    }
}
