/// <summary>
/// Marks a track piece; nothing calls a member through it.
/// </summary>
public interface IRollercoasterNode
{
}
