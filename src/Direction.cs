/// <summary>
/// The way PathFollow runs along its path's points.
/// </summary>
public enum Direction
{
    Forward,
    Backward
}
