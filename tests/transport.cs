/*
 * Drives a started scene through scripted steps (button handlers, toggles, slider moves, mouse and
 * key input, waits), then checks the play head, the time labels, the track arrays and the overlay
 * textures. Together the tests cover pausing and resuming, rewinding and seeking, recording into
 * one armed track, merging playing tracks, stopping at the clip end, reading the waveform with S
 * held, and deleting a track.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class transport
{
    [Fact]
    public void play_pause_resume_rewind_and_seek_move_the_play_head()
    {
        main m = scene.start();
        scene.type(m, "onplay", "wait 1.5");
        // 1.5 s shows as 00:01:50, so the last field counts hundredths of a second.
        Assert.Equal("00:01:50", m.E.text);
        Assert.Equal("1.5", m.E2.text);
        // 1.5 s of 10 s across the 800 px waveform, whose left edge is at -400.
        Assert.Equal(-280, m.tpos.transform.localPosition.x, 2);

        // The first onstop pauses and the label holds; the second resumes, and half a second later
        // it reads 2 s.
        scene.type(m, "onstop", "wait 0.5");
        Assert.Equal("00:01:50", m.E.text);
        scene.type(m, "onstop", "wait 0.5");
        Assert.Equal("00:02:00", m.E.text);

        scene.type(m, "ongoto0");
        Assert.Equal(0, m.AS.time);
        Assert.Equal(0, m.playingpos);
        // The click at x = 200 of the 800 px waveform seeks to 200 / 800 × 10 s = 2.5 s.
        scene.type(m, "mouse 200 650", "onpointerclick");
        Assert.Equal(2.5f, m.AS.time);
        Assert.Equal(2.5f, m.playingpos);
    }

    [Fact]
    public void armed_track_records_and_playing_tracks_merge_by_maximum()
    {
        main m = scene.start();
        scene.type(m, "recons 0 true", "recons 1 true");
        // Arming track 1 disarms track 0, so only one track records at a time.
        Assert.False(m.recons[0].isOn);
        Assert.Equal(1, scene.field<int>(m, "recon"));

        scene.type(m, "onR", "slider 0.5", "onplay", "wait 1");
        @record[] tracks = scene.records(m);
        // 1050 is the second beam's half (from 1000) at cue 50, which is 0.5 s at 100 cues a
        // second; a slider of 0.5 is stored as 0.25.
        Assert.Equal(1, tracks[1].rirgb[1050]);
        Assert.Equal(new Color(1, 0, 0), tracks[1].rcrgb[1050]);
        Assert.Equal(0.25f, tracks[1].fimono[50]);
        Assert.All(tracks[0].rirgb, v => Assert.Equal(0, v));
        // Track 1 is the second band from the top; room beams sit 6 px into it.
        Assert.Equal(new Color(1, 0, 0), m.renderdatas2.GetPixel(40, 126));
        Assert.Equal(new Color(1, 1, 1, 0.5f), m.renderdatas2.GetPixel(400, 126));

        scene.type(m, "plays 1 false", "recons 2 true", "onB", "slider 0.3", "onplay", "wait 1");
        scene.type(m, "recons 2 false", "plays 1 true", "onW", "slider 0", "onplay", "wait 0.5");
        // Red from track 1 and blue from track 2 merge to (1, 0, 1).
        Assert.Equal(new Color(1, 0, 1), m.vroom[1].color);
        Assert.Equal(1, m.vroom[1].intensityGlobal);
        Assert.Equal(0.25f, m.vfacemono[0].intensityGlobal);
    }

    [Fact]
    public void playing_to_the_clip_end_stops_without_recording_past_it()
    {
        main m = scene.start();
        // Seek to 9.9875 s and resume, with track 0 armed.
        scene.type(m, "recons 0 true", "onR", "slider 0.5", "mouse 799 650", "onpointerclick", "onstop", "wait 0.1");
        Assert.False(scene.field<bool>(m, "playing"));
        @record t = scene.records(m)[0];
        // Cue 999 is the last cue of the clip; cue 1000 belongs to the second beam and stays
        // empty.
        Assert.Equal(0.25f, t.firgb[999]);
        Assert.Equal(0, t.firgb[1000]);
        Assert.Equal(0, t.fimono[0]);
        Assert.Equal(0, t.fimono[1000]);

        // Holding S reads the waveform at the play head, which must not pass the clip either.
        scene.type(m, "hold S", "onpointerclick", "onstop", "wait 0.1", "release S");
        Assert.False(scene.field<bool>(m, "playing"));
        Assert.False(m.AS.isPlaying);
    }

    [Fact]
    public void holding_s_while_playing_drives_the_slider_from_the_waveform()
    {
        // The clip is filled before Start is sent, so Start draws and sizes the tracks from the
        // ramp.
        main m = program.build();
        // A ramp from 0 to 0.2 over the clip, so the slider tells where it was read.
        m.AS.clip.SetData(Enumerable.Range(0, 441000).Select(i => i * 0.2f / 441000).ToArray(), 0);
        m.SendMessage("Start");
        scene.type(m, "onplay", "hold S", "wait 1", "release S");
        // The last step read at 0.99 s: 0.0198 times five.
        Assert.Equal(0.099f, m.slider.value, 3);
        Assert.Equal(m.slider.value, m.vfacemh[0].intensityGlobal);
    }

    [Fact]
    public void deleting_a_track_empties_it_and_clears_the_overlay()
    {
        main m = scene.start();
        scene.type(m, "onG", "slider 1", "recons 0 true", "onplay", "wait 0.5", "recons 1 true", "onplay", "wait 0.5");
        scene.type(m, "del1");
        @record[] tracks = scene.records(m);
        Assert.All(tracks[1].rirgb, v => Assert.Equal(0, v));
        Assert.All(tracks[1].fcrgb, c => Assert.Equal(default(Color), c));
        // The recording on track 0 is kept.
        Assert.Equal(2, tracks[0].rirgb[10]);
        Assert.True(scene.cleared(m));
    }
}
