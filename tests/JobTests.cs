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

    [Fact]
    public void DriveForwardWithW()
    {
        scene.Run("w 40");
        scene.Run("e");
        scene.Run("w 2");
        Assert.All(scene.Wheels, wheel => Assert.Equal(1500f, wheel.motorTorque));
        scene.Run("s 2");
        Assert.All(scene.Wheels, wheel => Assert.Equal(-1500f, wheel.motorTorque));
    }

    [Fact]
    public void PhotoModeKeepsAnUpwardView()
    {
        scene.Run("mouse 0 20");
        scene.Run("p");
        scene.Run("");
        Assert.Equal(350f, scene.PlayerCamera.transform.eulerAngles.x, 2);
        Assert.Equal(350f, scene.PhotoCamera.transform.eulerAngles.x, 2);
    }
}
