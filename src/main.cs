/*
 * Previews a stage lighting show in Unity: UI toggles pick groups of volumetric beams (back, room,
 * face RGB, face moving head, face mono), and a master slider, preset color buttons or a palette
 * image set the intensity and color of the beams that are switched on. A sound file is loaded from
 * disk and drawn as a waveform, and its playback time in hundredths of a second indexes eight cue
 * tracks. In each fixed step during playback, the one armed track records and then play() merges
 * every enabled track into the beams, taking the per-light maximum. Tracks are saved to and loaded
 * from .lig files, and the merged show can be exported as 512-channel DMX frames every 0.01 s.
 * Start must allocate the track array before initclipgraph runs, because initclipgraph fills it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VLB;
using System.IO;
using System;
using UnityEngine.UI;
using UnityEngine.Networking;
using Crosstales.FB;

/// <summary>
/// Each group's beam, toggle and DMX address arrays are read together by the same index, so entry i
/// of each array describes one fixture.
/// </summary>
public class main : MonoBehaviour
{
    /// <summary>
    /// Master intensity; intensitychange scales it per group, Space drives it to 1 or 0, and while
    /// playing the S key sets it from the waveform.
    /// </summary>
    public Slider slider;

    [Header("Lights to refer by script")]
    public VolumetricLightBeam[] vback;
    public Toggle[] tback;
    /// <summary>
    /// Start channel of each back beam in the export frame; four bytes from it are written:
    /// intensity, red, green, blue. The frame array has 513 bytes and byte 0 is never written out,
    /// so an address must be 1 to 509 to land in the file.
    /// </summary>
    public uint[] dmxadrback;
    public VolumetricLightBeam[] vroom;
    public Toggle[] troom;
    public uint[] dmxadrroom;
    public VolumetricLightBeam[] vfacergb;
    public Toggle[] tfacergb;
    public uint[] dmxadrfacergb;
    /// <summary>
    /// Moving-head beams only respond to the manual controls: play() and the DMX export do not read
    /// this group.
    /// </summary>
    public VolumetricLightBeam[] vfacemh;
    public Toggle[] tfacemh;
    public VolumetricLightBeam[] vfacemono;
    public Toggle[] tfacemono;
    /// <summary>
    /// One byte per mono face beam (intensity only), so an address may run up to 512.
    /// </summary>
    public uint[] dmxadrfacemono;
    public AudioSource AS;
    /// <summary>
    /// Every sample of the clip, interleaved across channels, as AudioClip.GetData returns them.
    /// </summary>
    private float[] samples;
    private int clipsize;
    /// <summary>
    /// The eight cue tracks; the recons and plays toggle arrays are indexed by track number, so
    /// each needs eight entries.
    /// </summary>
    private @record[] records;

    public Toggle tallc;
    public Toggle tallr;
    public Toggle tallf;
    public Toggle tallmh;
    public Slider screenheight;
    public GameObject screen;
    public Slider roomlight;
    public Light rlight;
    public Image colpal;

    public Canvas canvas;

    /// <summary>
    /// Gates all of FixedUpdate's playback work; onplay and onstop set it, and reaching the clip
    /// end clears it.
    /// </summary>
    bool playing = false;
    /// <summary>
    /// Seconds advanced by 0.01 each fixed step while playing; only the S-key sample lookup reads
    /// it, and play, go-to-zero and timeline clicks reset it.
    /// </summary>
    public float playingpos = 0;

    public GameObject tpos;
    public GameObject datas;
    public RectTransform rtdatas;
    public RectTransform rtdatas2;
    public Text E;
    public Text E2;
    public Image rdatas;
    public Texture2D renderdatas;
    public Image rdatas2;
    /// <summary>
    /// Overlay texture, filled with half-transparent white by Start and cleartext.
    /// </summary>
    public Texture2D renderdatas2;

    public Toggle[] recons;
    public Toggle[] plays;
    /// <summary>
    /// Clip length in seconds; 10 is only a default until initclipgraph reads the clip.
    /// </summary>
    float globalduration = 10;
    /// <summary>
    /// Index of the armed track, or -1 when no track is recording.
    /// </summary>
    int recon = -1;


    /// <summary>
    /// Rebuilds the waveform and empties every track for the current clip, so loading a new sound
    /// discards all recorded cues. Each track is sized by the duration in hundredths (12.34 s gives
    /// 1234) and by the light counts of the mono, RGB face, room and back groups.
    /// </summary>
    void initclipgraph()
    {
        globalduration = AS.clip.length;
        clipsize = AS.clip.samples * AS.clip.channels;
        samples = new float[clipsize];
        AS.clip.GetData(samples, 0);
        renderdatas = new Texture2D((int)(rtdatas.rect.width), (int)(rtdatas.rect.height));
        Rect rec = new Rect(0, 0, rtdatas.rect.width, rtdatas.rect.height);
        // The pivot is at the bottom-left, so texture pixel (0,0) is the image's lower-left
        // corner.
        rdatas.GetComponent<Image>().sprite = Sprite.Create(renderdatas, rec, new Vector2(0, 0));
        for (int b = 0; b < clipsize; b += 1)
        {
            // A sample in -1..1 maps to height 0..height, and sample index b maps along the width.
            // With a width of 800, a height of 100 and 1,000,000 samples, sample 500,000 at 0.5
            // plots at (400, 75); interleaved channels land next to each other at almost the same
            // x.
            renderdatas.SetPixel((int)(rtdatas.rect.width * b / clipsize), (int)(rtdatas.rect.height * (samples[b] + 1) / 2), Color.black);
        }

        renderdatas.Apply();

        for (int n = 0; n < records.Length; n++)
            records[n] = new @record((uint)(globalduration * 100), (uint)(vfacemono.Length), (uint)(vfacergb.Length), (uint)(vroom.Length), (uint)(vback.Length));
    }

    /// <summary>
    /// The tracks must exist before initclipgraph fills them, and AS must already hold a clip.
    /// </summary>
    void Start()
    {
        records = new @record[8];

        initclipgraph();

        // The overlay is only created when no texture was assigned in the Inspector.
        if (renderdatas2 == null)
        {


            renderdatas2 = new Texture2D((int)(rtdatas2.rect.width), (int)(rtdatas2.rect.height));
            Rect rec2 = new Rect(0, 0, rtdatas2.rect.width, rtdatas2.rect.height);
            rdatas2.GetComponent<Image>().sprite = Sprite.Create(renderdatas2, rec2, new Vector2(0, 0));
            for (int b = 0; b < rtdatas2.rect.width; b += 1)
                for (int c = 0; c < rtdatas2.rect.height; c++)
                    renderdatas2.SetPixel(b, c, new Color(1, 1, 1, 0.5f));
            renderdatas2.Apply();
        }
    }
    //settings variables
    public void intensitychange()
    {
        for (int i = 0; i < tfacemono.Length; i++)
            if (tfacemono[i].isOn)
            {
                vfacemono[i].intensityGlobal = slider.value * 0.5f;
                vfacemono[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < tback.Length; i++)
            if (tback[i].isOn)
            {
                vback[i].intensityGlobal = slider.value * 2;
                vback[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < troom.Length; i++)
            if (troom[i].isOn)
            {
                vroom[i].intensityGlobal = slider.value * 2;
                vroom[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < tfacergb.Length; i++)
            if (tfacergb[i].isOn)
            {
                vfacergb[i].intensityGlobal = slider.value * 0.5f;
                vfacergb[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < tfacemh.Length; i++)
            if (tfacemh[i].isOn)
            {
                vfacemh[i].intensityGlobal = slider.value * 1;
                vfacemh[i].UpdateAfterManualPropertyChange();
            }
    }
    public void onfull()
    {
        slider.value = 1;
    }
    public void onendfull()
    {
        slider.value = 0;
    }

    /// <summary>
    /// Each master toggle copies its state onto every toggle of its group; allf covers both the RGB
    /// and mono face groups.
    /// </summary>
    public void allc()
    {
        for (int i = 0; i < tback.Length; i++)
            tback[i].isOn = tallc.isOn;
    }
    public void allr()
    {
        for (int i = 0; i < troom.Length; i++)
            troom[i].isOn = tallr.isOn;
    }
    public void allf()
    {
        for (int i = 0; i < tfacergb.Length; i++)
            tfacergb[i].isOn = tallf.isOn;
        for (int i = 0; i < tfacemono.Length; i++)
            tfacemono[i].isOn = tallf.isOn;
    }
    public void allmh()
    {
        for (int i = 0; i < tfacemh.Length; i++)
            tfacemh[i].isOn = tallmh.isOn;
    }

    public void onscreenh()
    {
        // Only the local y changes; x and z keep their current values.
        screen.transform.localPosition = new Vector3(screen.transform.localPosition.x, screenheight.value, screen.transform.localPosition.z);
    }
    public void onroolmlight()
    {
        rlight.intensity = roomlight.value;
    }
    /// <summary>
    /// Colors every switched-on beam in the back, room, face RGB and moving-head groups; mono face
    /// beams are skipped, so their color is never changed here.
    /// </summary>
    void applycolor(Color col)
    {
        for (int i = 0; i < tback.Length; i++)
            if (tback[i].isOn)
            {
                vback[i].color = col;
                vback[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < troom.Length; i++)
            if (troom[i].isOn)
            {
                vroom[i].color = col;
                vroom[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < tfacergb.Length; i++)
            if (tfacergb[i].isOn)
            {
                vfacergb[i].color = col;
                vfacergb[i].UpdateAfterManualPropertyChange();
            }
        for (int i = 0; i < tfacemh.Length; i++)
            if (tfacemh[i].isOn)
            {
                vfacemh[i].color = col;
                vfacemh[i].UpdateAfterManualPropertyChange();
            }

    }
    /// <summary>
    /// The preset buttons each pass a fixed RGB value to applycolor, for example onO gives orange
    /// (1, 0.5, 0).
    /// </summary>
    public void onR()
    {
        applycolor(new Color(1, 0, 0));
    }
    public void onG()
    {
        applycolor(new Color(0, 1, 0));
    }
    public void onB()
    {
        applycolor(new Color(0, 0, 1));
    }
    public void onW()
    {
        applycolor(new Color(1, 1, 1));
    }
    public void onBlack()
    {
        applycolor(new Color(0, 0, 0));
    }
    public void onP()
    {
        applycolor(new Color(1, 0, 1));
    }

    public void onY()
    {
        applycolor(new Color(1, 1, 0));
    }
    public void onC()
    {
        applycolor(new Color(0, 1, 1));
    }
    public void onO()
    {
        applycolor(new Color(1, 0.5f, 0));
    }
    public void onPur()
    {
        applycolor(new Color(0.5f, 0, 1));
    }
    public void onLB()
    {
        applycolor(new Color(0, 0.5f, 1));
    }
    public void onGR()
    {
        applycolor(new Color(0.5f, 0.5f, 0.5f));
    }

    //choose from pallet
    public void OnPointerDown()
    {
        // The local point is measured from the palette rect's pivot, so adding half its size moves
        // the origin to the bottom-left for a centered pivot. For a 256×256 palette, a click at
        // local (-128, -128) reads pixel (0, 0). The lookup only lands on the clicked color when
        // the texture's pixel size matches the rect size, and GetPixel needs a readable texture.
        Vector2 localCursor;
        Vector2 pos = Input.mousePosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(colpal.rectTransform, pos, Camera.main, out localCursor);
        localCursor.x += colpal.rectTransform.sizeDelta.x / 2;
        localCursor.y += colpal.rectTransform.sizeDelta.y / 2;
        applycolor(colpal.sprite.texture.GetPixel((int)(localCursor.x), (int)(localCursor.y)));
    }

    /// <summary>
    /// Restarts playback from zero and resets the S-key position.
    /// </summary>
    public void onplay()
    {
        playingpos = 0;
        AS.time = 0;
        AS.Play();
        playing = true;
    }
    /// <summary>
    /// Toggles between pause and resume, keeping the playing flag in step with the audio source.
    /// </summary>
    public void onstop()
    {
        if (AS.isPlaying)
        {
            playing = false;
            AS.Pause();
        }
        else
        {
            playing = true;
            AS.Play();
        }
    }
    public void ongoto0()
    {

        // Rewinds without changing whether playback runs.
        AS.time = 0;
        playingpos = 0;
    }

    //browse timeliner
    public void onpointerclick()
    {
        Vector2 localCursor;
        Vector2 pos = Input.mousePosition;
        // Maps the click's x, taken from the rect's left edge, to a fraction of the clip. With
        // rect.x at -400 and a width of 800, a click at local x 0 gives 0.5, which is the middle
        // of the clip.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rdatas.rectTransform, pos, Camera.main, out localCursor);
        AS.time = ((localCursor.x - rtdatas.rect.x) / rtdatas.rect.width) * AS.clip.length;
        playingpos = AS.time;
    }

    // make the lights fonctions here
    void play()
    {
        // For each light, cues are read at time×100 plus the light index times the track's
        // _nsamples, one block per light. At 3.257 s, light 2 with _nsamples 1000 reads index
        // 2325. A zero cue means nothing recorded there, so a light with no nonzero cue in any
        // enabled track keeps its current state.
        int rec;
        for (int i = 0; i < vfacemono.Length; i++)
        {
            float maxinte = 0;
            int maxintecnt = 0;
            for (rec = 0; rec < records.Length; rec++)
                if (plays[rec].isOn)
                {
                    float f = records[rec].fimono[(int)(AS.time * 100) + i * records[rec]._nsamples];
                    if (f != 0)
                    {
                        maxinte = Mathf.Max(maxinte, f);
                        maxintecnt++;
                    }
                }
            if (maxintecnt > 0)
            {
                vfacemono[i].intensityGlobal = maxinte;
                vfacemono[i].UpdateAfterManualPropertyChange();
            }
        }
        for (int i = 0; i < vfacergb.Length; i++)
        {
            float maxinte = 0;
            int maxintecnt = 0;
            Color maxintecol = new Color(0, 0, 0);
            for (rec = 0; rec < records.Length; rec++)
                if (plays[rec].isOn)
                {
                    float f = records[rec].firgb[(int)(AS.time * 100) + i * records[rec]._nsamples];
                    if (f != 0)
                    {
                        maxinte = Mathf.Max(maxinte, f);
                        // The color is the per-channel maximum over tracks with a nonzero cue at
                        // this time. A track at 0.6 red (1,0,0) and another at 0.9 blue (0,0,1)
                        // give intensity 0.9 and color (1,0,1).
                        maxintecol = new Color(Mathf.Max(maxintecol.r, records[rec].fcrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].r), Mathf.Max(maxintecol.g, records[rec].fcrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].g), Mathf.Max(maxintecol.b, records[rec].fcrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].b));
                        maxintecnt++;
                    }
                }
            if (maxintecnt > 0)
            {
                vfacergb[i].intensityGlobal = maxinte;
                vfacergb[i].color = maxintecol;
                vfacergb[i].UpdateAfterManualPropertyChange();
            }
        }
        for (int i = 0; i < vroom.Length; i++)
        {
            float maxinte = 0;
            int maxintecnt = 0;
            Color maxintecol = new Color(0, 0, 0);
            for (rec = 0; rec < records.Length; rec++)
                if (plays[rec].isOn)
                {
                    float f = records[rec].rirgb[(int)(AS.time * 100) + i * records[rec]._nsamples];
                    if (f != 0)
                    {
                        maxinte = Mathf.Max(maxinte, f);
                        maxintecol = new Color(Mathf.Max(maxintecol.r, records[rec].rcrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].r), Mathf.Max(maxintecol.g, records[rec].rcrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].g), Mathf.Max(maxintecol.b, records[rec].rcrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].b));
                        maxintecnt++;
                    }
                }
            if (maxintecnt > 0)
            {
                vroom[i].intensityGlobal = maxinte;
                vroom[i].color = maxintecol;
                vroom[i].UpdateAfterManualPropertyChange();
            }
        }
        for (int i = 0; i < vback.Length; i++)
        {
            float maxinte = 0;
            int maxintecnt = 0;
            Color maxintecol = new Color(0, 0, 0);
            for (rec = 0; rec < records.Length; rec++)
                if (plays[rec].isOn)
                {
                    float f = records[rec].cirgb[(int)(AS.time * 100) + i * records[rec]._nsamples];
                    if (f != 0)
                    {
                        maxinte = Mathf.Max(maxinte, f);
                        maxintecol = new Color(Mathf.Max(maxintecol.r, records[rec].ccrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].r), Mathf.Max(maxintecol.g, records[rec].ccrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].g), Mathf.Max(maxintecol.b, records[rec].ccrgb[(int)(AS.time * 100) + i * records[rec]._nsamples].b));
                        maxintecnt++;
                    }
                }
            if (maxintecnt > 0)
            {
                vback[i].intensityGlobal = maxinte;
                vback[i].color = maxintecol;
                vback[i].UpdateAfterManualPropertyChange();
            }
        }
    }

    /// <summary>
    /// In each fixed step while playing, the armed track's rec runs before play() merges the
    /// tracks; then the S-key position moves forward 0.01 s.
    /// </summary>
    private void FixedUpdate()
    {

        if (playing)
        {
            // The step that finds the clip end stops before reading samples or recording and
            // replaying cues, so no index passes the clip or the track length.
            if (AS.time >= globalduration)
            {
                playing = false;
                AS.Stop();
                return;
            }
            if (Input.GetKey(KeyCode.S))
            {
                // Converts seconds to a sample index: at 2.0 s of a 10 s clip with 882,000
                // samples, this gives 176,400. The sample ×5 becomes the slider value, which the
                // slider then limits to its own range.
                int pos = (int)(playingpos * clipsize / AS.clip.length);
                slider.value = samples[pos] * 5;
            }

            if (recon != -1)
                records[recon].rec(recon, this);
            play();
            playingpos += 0.01f;
        }
    }
    void Update()
    {
        // Space holds the master intensity at full while pressed and drops it to zero on release;
        // the keys are read every frame, as a press or release lasts one frame and a frame may have
        // no fixed step.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            slider.value = 1;
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            slider.value = 0;
        }

        // Playhead x: 5 s of a 10 s clip on an 800-wide waveform gives 400, offset by the rect's
        // left edge.
        float tp = AS.time * (rtdatas.rect.width) / (globalduration);

        tpos.transform.localPosition = new Vector3(tp + rtdatas.rect.x, tpos.transform.localPosition.y, tpos.transform.localPosition.z);

        // Shows minutes, seconds and hundredths, for example 75.42 s as 01:15:42; the time is
        // rounded to hundredths first, so that 1.99999 s shows as 00:02:00, not 00:01:100.
        uint hs = (uint)Math.Round(AS.time * 100);
        E.text = (hs / 6000).ToString("00") + ":" + (hs / 100 % 60).ToString("00") + ":" + (hs % 100).ToString("00");
        // Raw seconds with up to three decimals, next to the timecode.
        E2.text = AS.time.ToString("0.###");

        // Every track's draw runs each frame with its index.
        for (int i = 0; i < records.Length; i++)
            records[i].draw(i, this);
    }

    /// <summary>
    /// Re-entry guard for rec: switching the other record toggles off fires their change callbacks,
    /// which call rec again, and the guard makes those nested calls return at once.
    /// </summary>
    bool _in = false;
    public Text error;
    /// <summary>
    /// Arms track r if its toggle is on and switches every other record toggle off, so at most one
    /// track records; if the toggle is off, recording stops.
    /// </summary>
    void rec(uint r)
    {
        if (_in)
            return;
        _in = true;
        if (recons[r].isOn)
        {
            recon = (int)r;

            for (int i = 0; i < recons.Length; i++)
                if (i != r)
                    recons[i].isOn = false;
        }
        else
            recon = -1;
        _in = false;
    }
    /// <summary>
    /// UI entry points that bind each record toggle to its track number.
    /// </summary>
    public void onrec0() { rec(0); }
    public void onrec1() { rec(1); }
    public void onrec2() { rec(2); }
    public void onrec3() { rec(3); }
    public void onrec4() { rec(4); }
    public void onrec5() { rec(5); }
    public void onrec6() { rec(6); }
    public void onrec7() { rec(7); }
    /// <summary>
    /// Writes 'l','i','g' and a version byte of 1, then the track count as a four-byte int in
    /// BitConverter's machine byte order, then each track's own save data in track order.
    /// </summary>
    public void onsave()
    {
        string path = FileBrowser.SaveFile("mylig", "lig");
        if (path == null || path == "")
            return;
        try
        {
            FileStream s = File.Create(path);
            Byte[] sig = new Byte[4];
            sig[0] = (byte)'l';
            sig[1] = (byte)'i';
            sig[2] = (byte)'g';
            sig[3] = 1;
            s.Write(sig, 0, 4);
            sig = BitConverter.GetBytes(records.Length);
            s.Write(sig, 0, 4);
            for (int r = 0; r < records.Length; r++)
            {
                records[r].save(s, r, this);
            }
            s.Close();
        }
        catch (Exception e)
        {
            error.text = e.ToString();
        }

    }
    /// <summary>
    /// Checks the three signature bytes, then loads as many tracks as both the file and the array
    /// hold. Extra tracks in the file are ignored, and tracks beyond the file's count keep their
    /// data. The version byte is read but nothing in this method branches on it.
    /// </summary>
    public void onload()
    {
        string path = FileBrowser.OpenSingleFile("Open single file", sounddir, new ExtensionFilter("Light file", "lig"));
        if (path == null || path == "")
            return;

        try
        {
            using FileStream s = File.OpenRead(path);

            Byte[] sig = new Byte[4];
            s.Read(sig, 0, 4);
            if (sig[0] != (byte)'l' || sig[1] != (byte)'i' || sig[2] != (byte)'g')
                throw new InvalidOperationException("Bad file signature");

            byte version = sig[3];
            s.Read(sig, 0, 4);
            // The count written as an int is read back as uint, which is the same for any
            // non-negative count.
            uint loadrec = BitConverter.ToUInt32(sig, 0);
            for (int r = 0; r < Math.Min(loadrec, records.Length); r++)
            {
                records[r].load(s, r, this);
            }
        }
        catch (Exception e)
        {
            error.text = e.ToString();
        }
    }

    /// <summary>
    /// Resets the whole overlay to half-transparent white, not only the part of a single track.
    /// </summary>
    public void cleartext()
    {
        for (int b = 0; b < rtdatas2.rect.width; b += 1)
            for (int c = 0; c < rtdatas2.rect.height; c++)
                renderdatas2.SetPixel(b, c, new Color(1, 1, 1, 0.5f));
        renderdatas2.Apply();
    }
    /// <summary>
    /// Each delete button empties one track and then clears the overlay.
    /// </summary>
    public void del0()
    {
        records[0].del();
        cleartext();
    }
    public void del1()
    {
        records[1].del();
        cleartext();
    }
    public void del2()
    {
        records[2].del();
        cleartext();
    }
    public void del3()
    {
        records[3].del();
        cleartext();
    }
    public void del4()
    {
        records[4].del();
        cleartext();
    }
    public void del5()
    {
        records[5].del();
        cleartext();
    }
    public void del6()
    {
        records[6].del();
        cleartext();
    }
    public void del7()
    {
        records[7].del();
        cleartext();
    }

    //load sound
    public void LoadSound()
    {
        StartCoroutine(LoadSoundCoroutine());
    }

    IEnumerator LoadSoundCoroutine()
    {
        var url = string.Format("file://{0}", soundpath);
        AS.Stop();
        // A .wav is requested as WAV, anything else as MPEG.
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, soundpath.ToLower().EndsWith(".wav") ? AudioType.WAV : AudioType.MPEG))
        {
            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.Log(www.error);
            }
            else
            {
                try
                {
                    AS.clip = DownloadHandlerAudioClip.GetContent(www);
                    initclipgraph();
                }
                catch (Exception ee)
                {
                    error.text = ee.ToString();
                }
            }
        }
    }
    string soundpath = "";
    /// <summary>
    /// Start directory passed to the file dialogs.
    /// </summary>
    string sounddir = "";
    public void onloadsound()
    {
        soundpath = FileBrowser.OpenSingleFile("Open single file", sounddir, new ExtensionFilter("Sound Files", "mp3", "wav"));
        if (soundpath != null && soundpath != "")
            LoadSound();
    }
    /// <summary>
    /// Writes one DMX frame for every 0.01 s of the clip. Each frame is the first two bytes of
    /// 512's BitConverter form, followed by bytes 1 to 512 of a 513-byte buffer, so buffer index 0
    /// is never written out. Groups are merged as in play() but over all tracks, whatever the play
    /// toggles say, and they are written in the order room, back, face RGB, face mono, so a later
    /// group overwrites an earlier one where addresses overlap.
    /// </summary>
    public void onexportdmx()
    {
        UInt32 channels = 512;
        string path;
        path = FileBrowser.SaveFile("mydmx", "dmx");
        if (path != null && path != "")
            try
            {
                using FileStream s = File.Create(path);
                for (float t = 0; t < AS.clip.length; t += 0.01f)
                {
                    Byte[] datas = new Byte[channels + 1];
                    int d;
                    // The frame time in hundredths is the same track index that play() uses for
                    // this moment.
                    int pos = (int)(t * 100);

                    for (d = 0; d < vroom.Length; d++)
                    {
                        float maxinte = 0;
                        Color maxintecol = new Color(0, 0, 0);
                        for (int r = 0; r < records.Length; r++)
                        {
                            // Each light's block is offset by the _nsamples stride play() uses,
                            // and the index is checked against the array length so reads past the
                            // end count as zero.
                            int npos = pos + d * records[r]._nsamples;
                            float f = npos < records[r].rirgb.Length ? records[r].rirgb[npos] / 2 : 0;
                            if (f != 0)
                            {
                                maxinte = Math.Max(maxinte, f);
                                Color C = records[r].rcrgb[npos];
                                maxintecol.r = Math.Max(maxintecol.r, C.r);
                                maxintecol.g = Math.Max(maxintecol.g, C.g);
                                maxintecol.b = Math.Max(maxintecol.b, C.b);
                            }
                        }
                        // Room and back cues were halved and face cues doubled, then each value is
                        // limited to 1 and scaled to a byte. A back cue of 0.8 becomes 0.4 and
                        // writes 102; a face cue of 0.8 becomes 1.6, is limited to 1 and writes
                        // 255.
                        if (maxinte > 1) maxinte = 1;
                        // Intensity goes at the fixture's address and red, green and blue in the
                        // next three bytes; the cast truncates, so 0.5 gives 127.
                        datas[dmxadrroom[d]] = (Byte)(maxinte * 255);
                        if (maxintecol.r > 1) maxintecol.r = 1;
                        datas[dmxadrroom[d] + 1] = (Byte)(maxintecol.r * 255);
                        if (maxintecol.g > 1) maxintecol.g = 1;
                        datas[dmxadrroom[d] + 2] = (Byte)(maxintecol.g * 255);
                        if (maxintecol.b > 1) maxintecol.b = 1;
                        datas[dmxadrroom[d] + 3] = (Byte)(maxintecol.b * 255);
                    }

                    for (d = 0; d < vback.Length; d++)
                    {
                        float maxinte = 0;
                        Color maxintecol = new Color(0, 0, 0);
                        for (int r = 0; r < records.Length; r++)
                        {
                            int npos = pos + d * records[r]._nsamples;
                            float f = npos < records[r].cirgb.Length ? records[r].cirgb[npos] / 2 : 0;
                            if (f != 0)
                            {
                                maxinte = Math.Max(maxinte, f);
                                Color C = records[r].ccrgb[npos];
                                maxintecol.r = Math.Max(maxintecol.r, C.r);
                                maxintecol.g = Math.Max(maxintecol.g, C.g);
                                maxintecol.b = Math.Max(maxintecol.b, C.b);
                            }
                        }
                        if (maxinte > 1) maxinte = 1;
                        datas[dmxadrback[d]] = (Byte)(maxinte * 255);
                        if (maxintecol.r > 1) maxintecol.r = 1;
                        datas[dmxadrback[d] + 1] = (Byte)(maxintecol.r * 255);
                        if (maxintecol.g > 1) maxintecol.g = 1;
                        datas[dmxadrback[d] + 2] = (Byte)(maxintecol.g * 255);
                        if (maxintecol.b > 1) maxintecol.b = 1;
                        datas[dmxadrback[d] + 3] = (Byte)(maxintecol.b * 255);
                    }

                    for (d = 0; d < vfacergb.Length; d++)
                    {
                        float maxinte = 0;
                        Color maxintecol = new Color(0, 0, 0);
                        for (int r = 0; r < records.Length; r++)
                        {
                            int npos = pos + d * records[r]._nsamples;
                            float f = npos < records[r].firgb.Length ? records[r].firgb[npos] * 2 : 0;
                            if (f != 0)
                            {
                                maxinte = Math.Max(maxinte, f);
                                Color C = records[r].fcrgb[npos];
                                maxintecol.r = Math.Max(maxintecol.r, C.r);
                                maxintecol.g = Math.Max(maxintecol.g, C.g);
                                maxintecol.b = Math.Max(maxintecol.b, C.b);
                            }
                        }
                        if (maxinte > 1) maxinte = 1;
                        datas[dmxadrfacergb[d]] = (Byte)(maxinte * 255);
                        if (maxintecol.r > 1) maxintecol.r = 1;
                        datas[dmxadrfacergb[d] + 1] = (Byte)(maxintecol.r * 255);
                        if (maxintecol.g > 1) maxintecol.g = 1;
                        datas[dmxadrfacergb[d] + 2] = (Byte)(maxintecol.g * 255);
                        if (maxintecol.b > 1) maxintecol.b = 1;
                        datas[dmxadrfacergb[d] + 3] = (Byte)(maxintecol.b * 255);
                    }

                    // Mono face beams have no color, so only their intensity byte is written.
                    for (d = 0; d < vfacemono.Length; d++)
                    {
                        float maxinte = 0;
                        Color maxintecol = new Color(0, 0, 0);
                        for (int r = 0; r < records.Length; r++)
                        {
                            int npos = pos + d * records[r]._nsamples;
                            float f = npos < records[r].fimono.Length ? records[r].fimono[npos] * 2 : 0;
                            if (f != 0)
                            {
                                maxinte = Math.Max(maxinte, f);
                            }
                        }
                        if (maxinte > 1) maxinte = 1;
                        datas[dmxadrfacemono[d]] = (Byte)(maxinte * 255);
                    }

                    // Each frame's header and data go straight to the file, so the file holds only
                    // frames, with no header of its own.
                    s.Write(BitConverter.GetBytes(channels), 0, 2);
                    s.Write(datas, 1, (int)channels);

                }
            }
            catch (Exception e)
            {
                error.text = e.ToString();
            }

    }

}
