/// <summary>
/// An on-screen button input: pressed while held.
/// </summary>
public class XCarButtonInput : XCarInput
{
}
