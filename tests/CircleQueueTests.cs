/*
 * Checks CircleQueue as a fixed-capacity ring that overwrites its oldest item when full and gives
 * default values when empty.
 */
using Xunit;

public class CircleQueueTests : TestGame
{
    [Fact]
    public void PushPastCapacityOverwritesTheOldest()
    {
        CircleQueue<int> q = new CircleQueue<int>(3);
        // Five pushes into three slots drop 1 and 2, leaving 3, 4, 5 from front to tail, so index
        // 1 holds 4.
        for (int i = 1; i <= 5; i++) q.Push(i);

        Assert.Equal(3, q.Count);
        Assert.Equal(3, q.FrontValue);
        Assert.Equal(5, q.TailValue);
        Assert.Equal(4, q[1]);
        Assert.True(q.Pop(out int first));
        Assert.Equal(3, first);
        Assert.Equal(2, q.Count);
    }

    [Fact]
    public void PopFromEmptyGivesDefaultAndFalse()
    {
        CircleQueue<string> q = new CircleQueue<string>(2);
        q.Push("a");
        q.Pop();

        Assert.False(q.Pop(out string value));
        Assert.Null(value);
        Assert.Null(q.Pop());
        Assert.Equal(0, q.Count);
        Assert.Null(q.FrontValue);
    }
}
