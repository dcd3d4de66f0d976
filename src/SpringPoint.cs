/// <summary>
/// Detection point at a position that refers to the spring involved there.
/// </summary>
public class SpringPoint : IDetectionPoint {

    public float position;
    public TargetSpring involvedSpring;

    public SpringPoint (float pos, TargetSpring spring) {
        position = pos;
        involvedSpring = spring;
	}
}
