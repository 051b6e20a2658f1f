/// <summary>
/// Callback outcome; PLAY_SUCCESS is an alias sharing SUCCEED's value of zero.
/// </summary>
public enum CallBackStatus
{
    SUCCEED = 0,
    FAILURE = 1,
    PLAY_SUCCESS = SUCCEED,
}
