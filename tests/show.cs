/*
 * Saves a recorded show through the console file dialog and loads it back. The first test checks
 * the file's header and size, that every cue returns and that playback then drives the beams; the
 * second checks that a file with a wrong signature, clip length or beam count is refused with a
 * message and leaves track 0 as it was.
 */
using System.IO;
using UnityEngine;
using VLB;
using Xunit;

public class show
{
    [Fact]
    public void a_saved_show_loads_back_every_cue()
    {
        main m = scene.start();
        // Records 0.5 s of cues on track 0 with the slider at 0.5, then stops recording.
        scene.type(m, "recons 0 true", "onO", "slider 0.5", "onplay", "wait 0.5", "recons 0 false");
        @record track = scene.records(m)[0];
        float[] mono = track.fimono, room = track.rirgb;
        Color[] colours = track.ccrgb;
        string path = scene.temp(".lig");
        scene.dialog(m, "onsave", path);
        byte[] file = File.ReadAllBytes(path);
        // After the 8-byte header come eight tracks, 8 + 8 × (20 + 56000) = 448168 bytes in all: 4
        // bytes a value and 1000 values a beam, the 10 s clip at one value per 0.01 s step.
        Assert.Equal(new byte[] { (byte)'l', (byte)'i', (byte)'g', 1, 8, 0, 0, 0 }, file[..8]);
        // Each track: a five-value header, then seven blocks of 1000 values for each of two beams.
        Assert.Equal(8 + 8 * (20 + 7 * 2000 * 4), file.Length);

        scene.type(m, "del0");
        scene.dialog(m, "onload", path);
        // An empty error text means the load was accepted.
        Assert.Equal("", m.error.text);
        Assert.Equal(mono, track.fimono);
        Assert.Equal(room, track.rirgb);
        // Colours come back to within the byte each channel is stored in.
        for (int i = 0; i < colours.Length; i++)
        {
            Assert.Equal(colours[i].r, track.ccrgb[i].r, 2);
            Assert.Equal(colours[i].g, track.ccrgb[i].g, 2);
            Assert.Equal(colours[i].b, track.ccrgb[i].b, 2);
        }

        // Though the live slider is now 0 and onW was sent, playback shows the track: room beam 1
        // at the recorded 0.5 doubled to 1, and back beam 0 in the loaded colour, its green stored
        // as byte 128.
        scene.type(m, "slider 0", "onW", "onplay", "wait 0.2");
        Assert.Equal(1, m.vroom[1].intensityGlobal);
        Assert.Equal(new Color(1, 128 / 255f, 0), m.vback[0].color);
        File.Delete(path);
    }

    [Fact]
    public void a_load_that_does_not_fit_leaves_the_tracks_and_tells_why()
    {
        main m = scene.start();
        // 0.1 s at 0.5 puts 1 into rirgb[5]; each refused load below must leave it there.
        scene.type(m, "recons 0 true", "slider 0.5", "onplay", "wait 0.1");

        string bad = scene.temp(".lig");
        // Only the second letter differs from the header a save writes.
        File.WriteAllBytes(bad, new byte[] { (byte)'l', (byte)'a', (byte)'g', 1, 8, 0, 0, 0 });
        scene.dialog(m, "onload", bad);
        Assert.Contains("Bad file signature", m.error.text);
        Assert.Equal(1, scene.records(m)[0].rirgb[5]);

        // A show saved with a 5 s clip, and one with three back beams.
        main shorter = program.build();
        // 220500 samples at 44100 Hz make a 5 s clip, against the 10 s one that m was built with.
        shorter.AS.clip = AudioClip.Create("short", 220500, 1, 44100, false);
        shorter.SendMessage("Start");
        main wider = program.build();
        // Three back beams against the two that m was built with.
        wider.vback = new[] { new VolumetricLightBeam(), new VolumetricLightBeam(), new VolumetricLightBeam() };
        wider.SendMessage("Start");
        foreach ((main other, string why) in new[] { (shorter, "Samples number mismatch"), (wider, "Back rgb number mismatch") })
        {
            string path = scene.temp(".lig");
            scene.dialog(other, "onsave", path);
            scene.dialog(m, "onload", path);
            Assert.Contains(why, m.error.text);
            Assert.Equal(1, scene.records(m)[0].rirgb[5]);
            File.Delete(path);
        }
        File.Delete(bad);
    }
}
