/// <summary>
/// Detection point at a position that turns gravity change on or off, with a direction.
/// </summary>
public class GravityChangePoint : IDetectionPoint {

    public float position;
    public bool onOff;
    public int direction;

    public GravityChangePoint (float pos, bool on, int direction) {
        position = pos;
        onOff = on;
        this.direction = direction;
    }
}
