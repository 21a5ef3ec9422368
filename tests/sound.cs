using System.IO;
using System.Linq;
using NAudio.Wave;
using UnityEngine;
using Xunit;

public class sound
{
    [Fact]
    public void a_loaded_wav_replaces_the_clip_waveform_and_tracks()
    {
        main m = scene.start();
        // 2.5 s of a steady 0.5, mono at 8000 Hz.
        string path = scene.temp(".wav");
        using (WaveFileWriter w = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(8000, 1)))
            w.WriteSamples(Enumerable.Repeat(0.5f, 20000).ToArray(), 0, 20000);

        scene.dialog(m, "onloadsound", path);
        Assert.Equal("", m.error.text);
        Assert.Equal(2.5f, m.AS.clip.length);
        Assert.Equal(250, scene.records(m)[7]._nsamples);
        Assert.Equal(500, scene.records(m)[7].rirgb.Length);
        // 0.5 is drawn three quarters up the 100 px waveform.
        Assert.Equal(Color.black, m.renderdatas.GetPixel(400, 75));
        Assert.NotEqual(Color.black, m.renderdatas.GetPixel(400, 50));
        scene.type(m, "onplay", "wait 3");
        Assert.False(scene.field<bool>(m, "playing"));

        // A missing file is the request's connection error: logged, and the clip stays.
        AudioClip clip = m.AS.clip;
        scene.dialog(m, "onloadsound", path + ".missing");
        Assert.Same(clip, m.AS.clip);
        Assert.Equal("", m.error.text);
        File.Delete(path);
    }
}
