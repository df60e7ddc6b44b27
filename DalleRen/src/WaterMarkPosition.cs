namespace DalleRen
{
    /// <summary>
    /// The corner a watermark is drawn in (written for the build: ImageConverter switches on it,
    /// the first commit holds no copy; the four corners it names).
    /// </summary>
    public enum WaterMarkPosition
    {
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_RIGHT,
        BOTTOM_LEFT
    }
}
