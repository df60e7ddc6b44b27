namespace Alvorio.ZTB.Common
{
    /// <summary>
    /// The user area bound to the dongle, as the server answers it. 007's GlobalCache only holds one
    /// (BindedDogInfo); no member of it is read in the parts, so it has none.
    /// </summary>
    public class GetBindedDogUserArea
    {
    }
}
