/// <summary>
/// A point along the run that the characters react to once they pass it.
/// </summary>
public interface IDetectionPoint {
}
