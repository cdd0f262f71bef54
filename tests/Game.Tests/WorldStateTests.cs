/*
 * Checks that IsWorldStateLoading's condition mirrors the static WorldState.LoadingWorldState flag
 * in both states, given a null argument.
 */
using NodeCanvas.Framework;
using Xunit;

public class WorldStateTests
{
    [Fact]
    public void IsWorldStateLoadingFollowsTheLoadingFlag()
    {
        var condition = new IsWorldStateLoading();
        WorldState.LoadingWorldState = true;
        Assert.True(condition.CheckCondition(null));
        // Ending on false also leaves the shared static flag cleared after this test.
        WorldState.LoadingWorldState = false;
        Assert.False(condition.CheckCondition(null));
    }
}
