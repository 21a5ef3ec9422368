/*
 * Runs the example's scene through its typed commands and checks what the script does to beams and
 * controls: how the intensity slider scales each selected group, the full flash by command and by
 * key, group selection, colour buttons, the palette pick and the two scene sliders. Each test
 * starts from a fresh scene with Start already sent.
 */
using System.Linq;
using UnityEngine;
using VLB;
using Xunit;

public class lights
{
    /// <summary>
    /// Compares to five decimal places, since the scaled intensities are float products.
    /// </summary>
    static void intensities(float expected, params VolumetricLightBeam[] beams)
    {
        foreach (VolumetricLightBeam b in beams)
            Assert.Equal(expected, b.intensityGlobal, 5);
    }

    [Fact]
    public void slider_scales_each_selected_group_and_full_flashes_it()
    {
        main m = scene.start();
        // With room beam 1 deselected, 0.6 gives 0.3 to face mono and face RGB, 1.2 to the other
        // room beam and the back beams, 0.6 to the moving heads, and leaves room beam 1 at 0.
        scene.type(m, "troom 1 false", "slider 0.6");
        intensities(0.3f, m.vfacemono[0], m.vfacemono[1], m.vfacergb[0], m.vfacergb[1]);
        intensities(1.2f, m.vroom[0], m.vback[0], m.vback[1]);
        intensities(0.6f, m.vfacemh[0], m.vfacemh[1]);
        intensities(0, m.vroom[1]);

        scene.type(m, "onfull");
        intensities(1, m.vfacemh);
        // Ending the flash leaves the moving heads at 0, not at the slider's 0.6.
        scene.type(m, "onendfull");
        intensities(0, m.vfacemh);

        scene.type(m, "hold Space", "wait 0.01");
        intensities(1, m.vfacemh);
        scene.type(m, "release Space", "wait 0.01");
        intensities(0, m.vfacemh);

        // The engine may run a frame with no fixed step; a press or release on it still counts.
        void frame()
        {
            // Update sees the key's down or up flag, then endstep clears it, so the fixed step run
            // by the wait sees only whether the key is held.
            m.SendMessage("Update");
            Input.endstep();
            scene.type(m, "wait 0.01");
        }
        Input.press(KeyCode.Space);
        frame();
        intensities(1, m.vfacemh);
        Input.release(KeyCode.Space);
        frame();
        intensities(0, m.vfacemh);
    }

    [Fact]
    public void group_toggles_select_their_group_and_colours_skip_the_unselected()
    {
        main m = scene.start();
        // Clearing the four group toggles turns off every per-beam toggle of all five groups.
        scene.type(m, "tallc false", "tallr false", "tallf false", "tallmh false");
        foreach (UnityEngine.UI.Toggle t in new[] { m.tback, m.troom, m.tfacergb, m.tfacemono, m.tfacemh }.SelectMany(g => g))
            Assert.False(t.isOn);

        // Only tallc is turned back on, so onR reddens the back beams while room beam 1 stays
        // white.
        scene.type(m, "tallc true", "onR");
        Assert.True(m.tback[0].isOn && m.tback[1].isOn);
        Assert.Equal(new Color(1, 0, 0), m.vback[1].color);
        Assert.Equal(new Color(1, 1, 1), m.vroom[1].color);
    }

    [Fact]
    public void colour_buttons_colour_the_selected_beams_but_face_mono()
    {
        main m = scene.start();
        scene.type(m, "onP");
        foreach (VolumetricLightBeam b in new[] { m.vback[0], m.vroom[1], m.vfacergb[0], m.vfacemh[1] })
            Assert.Equal(new Color(1, 0, 1), b.color);
        Assert.Equal(new Color(1, 1, 1), m.vfacemono[0].color);
    }

    [Fact]
    public void palette_pick_takes_the_pixel_under_the_pointer()
    {
        main m = scene.start();
        // The palette's centre is at (1000, 200) and its pixel (x, y) is (x / 255, y / 255, 0).
        scene.type(m, "mouse 882 92", "OnPointerDown");
        Assert.Equal(new Color(10 / 255f, 20 / 255f, 0), m.vroom[0].color);
        // (1100, 300) lies 228 pixels right of 872 and above 72, so it picks pixel (228, 228).
        scene.type(m, "mouse 1100 300", "OnPointerDown");
        Assert.Equal(new Color(228 / 255f, 228 / 255f, 0), m.vfacemh[1].color);
    }

    [Fact]
    public void screen_height_and_room_light_follow_their_sliders()
    {
        main m = scene.start();
        scene.type(m, "screenheight 0.7", "roomlight 0.4");
        Assert.Equal(0.7f, m.screen.transform.localPosition.y);
        Assert.Equal(0.4f, m.rlight.intensity);
    }
}
