/// <summary>
/// Marks obstacles that hold the ball where it hits them.
/// </summary>
public interface IStickyObstacle
{
}
