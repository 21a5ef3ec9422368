using System.IO;
using Xunit;

public class dmx
{
    [Fact]
    public void export_writes_each_beam_at_its_own_address_in_the_recorded_frames()
    {
        main m = scene.start();
        // Room beam 1 red at 2.0 (full), room beam 0 blue at 1.0 (half), face mono at 0.25,
        // recorded for 1 s.
        scene.type(m, "troom 0 false", "onR", "slider 1", "troom 1 false", "troom 0 true", "onB", "slider 0.5");
        scene.type(m, "recons 0 true", "onplay", "wait 1");
        string path = scene.temp(".dmx");
        scene.dialog(m, "onexportdmx", path);
        byte[] file = File.ReadAllBytes(path);
        File.Delete(path);

        // 100 frames a second, each a 2-byte channel count and 512 channels.
        Assert.Equal(1000 * 514, file.Length);
        Assert.Equal(new byte[] { 0, 2 }, file[..2]);
        Assert.Equal(new byte[] { 127, 0, 0, 255, 255, 255, 0, 0 }, file[(50 * 514 + 2)..(50 * 514 + 10)]);
        Assert.Equal(new byte[8], file[(150 * 514 + 2)..(150 * 514 + 10)]);
        // Face mono cues carry half the slider, 0.25 here, and export doubled.
        Assert.Equal(new byte[] { 127, 127 }, file[(50 * 514 + 26)..(50 * 514 + 28)]);
    }
}
