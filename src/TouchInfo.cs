/// <summary>
/// Touch state read by AppUtil.GetTouch. Began to Canceled hold TouchPhase's values in its order,
/// because GetTouch casts the phase numerically; None means no such touch.
/// </summary>
public enum TouchInfo
{
    None = -1,
    Began = 0,
    Moved = 1,
    Stationary = 2,
    Ended = 3,
    Canceled = 4
}
