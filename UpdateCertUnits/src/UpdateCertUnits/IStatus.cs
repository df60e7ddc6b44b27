namespace UpdateCertUnits
{
    /// <summary>
    /// Marks the "status" part of a server answer (ResultEnity.status): StatusEnity with
    /// code/text, PayStatusEnity with paystatus/text. It has no members of its own.
    /// </summary>
    public interface IStatus
    {
    }
}
