namespace AlreNor.Tools.Extensions
{
    /// <summary>
    /// FIT scales to fit inside the target size, COVER scales to cover all of it.
    /// </summary>
    public enum RESCALE_MODE
    {
        FIT,
        COVER
    }
}
