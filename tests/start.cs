using UnityEngine;
using Xunit;

public class start
{
    [Fact]
    public void start_draws_the_waveform_and_sizes_eight_empty_tracks_to_the_clip()
    {
        main m = scene.start();

        @record[] tracks = scene.records(m);
        Assert.Equal(8, tracks.Length);
        foreach (@record r in tracks)
        {
            // 10 s at 100 cues a second, for each of the two beams of a group.
            Assert.Equal(1000, r._nsamples);
            Assert.Equal(2000, r.fimono.Length);
            Assert.Equal(2000, r.rcrgb.Length);
            Assert.All(r.cirgb, v => Assert.Equal(0, v));
        }
        // The silent clip is a dark line at mid-height across the waveform.
        for (int x = 0; x < 800; x++)
        {
            Assert.Equal(Color.black, m.renderdatas.GetPixel(x, 50));
            Assert.NotEqual(Color.black, m.renderdatas.GetPixel(x, 51));
        }
        Assert.True(scene.cleared(m));
    }
}
