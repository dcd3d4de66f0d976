/// <summary>
/// Detection point pairing a position with a running direction.
/// </summary>
public class TapPoints : IDetectionPoint {

    public float pointPosition;
    public int runningDirection;

    public TapPoints (float pos, int dir) {
        pointPosition = pos;
        runningDirection = dir;
    }
}
