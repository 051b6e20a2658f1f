namespace AlreNor.Services.UI.Model
{
    /// <summary>
    /// Something that progresses towards a maximum, as shown by a progress bar.
    /// </summary>
    public interface IProgressor
    {
        int Progress { get; }
        int Max { get; }
        float Ratio { get; }
    }
}
