namespace AlreNor.Services.Security
{
    /// <summary>
    /// Ids of the actions that action tokens stand for (the name is the id).
    /// </summary>
    public enum ACTION_ID
    {
        DISPLAY_REWARDED
    }
}
