namespace Alvorio.CommonUI.Controls
{
    /// <summary>
    /// The library's control namespace: 009's updater window imports it, but no control of it is called
    /// in the parts, so none is written; this empty type only lets the namespace exist.
    /// </summary>
    internal static class ControlsNamespace
    {
    }
}
