/*
 * Checks that Common's SystemInfo fingerprint has a fixed format and is stable, and checks the
 * text a ScreenChangeStateMessage prints.
 */
using Common;
using Microsoft.Extensions.DependencyInjection;

namespace Tests;

public class CommonTests
{
    [Fact]
    public void DeviceFingerprintIsSha1Hex()
    {
        var info = new ServiceCollection().AddCommonServices().BuildServiceProvider().GetRequiredService<SystemInfo>();

        Assert.Matches("^[0-9a-f]{40}$", info.DeviceFingerprint);
        // A directly built SystemInfo gives the same value, so the value follows the machine, not
        // the instance.
        Assert.Equal(info.DeviceFingerprint, new SystemInfo().DeviceFingerprint);
    }

    [Fact]
    public void StateMessagePrintsItsSummary()
    {
        var message = new ScreenChangeStateMessage("a", true, 12.34, null, 50, OverlayType.VIDEO, true, false);

        // 12.34 prints as 12.3, and Duration prints blank.
        Assert.Equal("[a] True, CurrentTime=12.3 sec, Duration= sec", message.ToString());
    }
}
