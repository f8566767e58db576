using UnityEngine;
using Xunit;

/// <summary>
/// One test a job through the example's scene and its line runner, as the program joins them. The
/// engine's state is static, so the tests run one at a time in this one class.
/// </summary>
public class JobTests
{
    readonly Scene scene = Program.Start();

    float ForwardSpeed => scene.PlayerBody.linearVelocity.z;

    [Fact]
    public void WalkAndRun()
    {
        scene.Run("w 10");
        Assert.Equal(4f, ForwardSpeed, 3);
        scene.Run("w shift 10");
        Assert.Equal(8f, ForwardSpeed, 3);
    }
}
