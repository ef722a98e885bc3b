/// <summary>
/// Declares a single parameterless Trigger method for obstacles to implement.
/// </summary>
public interface ITriggerableObstacle
{
    void Trigger();
}
