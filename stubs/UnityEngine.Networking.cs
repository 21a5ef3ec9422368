// Stand-in for the engine's web requests (UnityEngine.Networking), for the file:// urls the script
// asks for: the request reads the file, and the audio clip handler decodes it as the request's
// type asks, MPEG through NLayer and WAV through NAudio.Core, into float samples.
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NLayer;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            Success,
            ConnectionError
        }

        public Result result;
        public string error;
        internal string url;
        internal AudioType type;
        internal byte[] data;

        // The read runs at once, so the yielded value carries nothing to wait for.
        public object SendWebRequest()
        {
            try
            {
                data = File.ReadAllBytes(url.Substring("file://".Length));
                result = Result.Success;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return null;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            UnityWebRequest www = new UnityWebRequest();
            www.url = uri;
            www.type = audioType;
            return www;
        }
    }

    public class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (www.type == AudioType.WAV)
            {
                using (WaveFileReader wav = new WaveFileReader(new MemoryStream(www.data)))
                {
                    ISampleProvider samples = wav.ToSampleProvider();
                    return clip(wav.WaveFormat.Channels, wav.WaveFormat.SampleRate, b => samples.Read(b));
                }
            }
            using (MpegFile mp3 = new MpegFile(new MemoryStream(www.data)))
                return clip(mp3.Channels, mp3.SampleRate, b => mp3.ReadSamples(b, 0, b.Length));
        }

        // Reads interleaved samples until the decoder has no more.
        static AudioClip clip(int channels, int frequency, Func<float[], int> read)
        {
            List<float> all = new List<float>();
            float[] buffer = new float[4096];
            int n;
            while ((n = read(buffer)) > 0)
                all.AddRange(new ArraySegment<float>(buffer, 0, n));
            AudioClip c = AudioClip.Create("", all.Count / channels, channels, frequency, false);
            c.SetData(all.ToArray(), 0);
            return c;
        }
    }
}
