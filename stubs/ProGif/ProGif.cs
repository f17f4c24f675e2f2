// Stand-in for the ProGif asset (ProGifManager, recorder, encoder, Frame): records blank frames by game time and saves a real animated GIF through ImageSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing.Processors.Quantization;
using UnityEngine;
using Color = SixLabors.ImageSharp.Color;

public class ProGifRecorderComponent
{
    public Queue<RenderTexture> Frames = new Queue<RenderTexture>();
    public string SaveFolder = "";
}

public class ProGifRecorder
{
    public ProGifRecorderComponent recorderCom = new ProGifRecorderComponent();
    public RenderTexture[] Frames => recorderCom.Frames.ToArray();
}

/// <summary>While recording, takes one blank frame of the set size every 1/fps seconds of game time.</summary>
public class ProGifManager
{
    static ProGifManager instance;
    public static ProGifManager Instance => instance ??= new ProGifManager();

    public ProGifRecorder m_GifRecorder = new ProGifRecorder();
    public int m_Width = 360, m_Height = 360;

    float duration = 10, interval = 0.1f, sinceFrame, recorded;
    int loop;
    bool recording;
    Action<float> onRecordProgress;
    Action onRecordDurationMax;

    ProGifManager() => EngineLoop.AfterUpdate += Tick;

    public void Clear() => m_GifRecorder = new ProGifRecorder();

    public void SetTransparent(Color32 color32, byte transparentColorRange) { }

    public void SetRecordSettings(bool autoAspect, int width, int height, float duration, int fps, int loop, int quality)
    {
        m_Width = width;
        m_Height = height;
        this.duration = duration;
        interval = 1f / fps;
        this.loop = loop;
    }

    /// <summary>
    /// The camera is never read here: frames are blank textures, whereas ProGif captures what the
    /// camera renders.
    /// </summary>
    public void StartRecord(Camera camera, Action<float> onRecordProgress, Action onRecordDurationMax, bool autoClear = true)
    {
        if (autoClear) Clear();
        this.onRecordProgress = onRecordProgress;
        this.onRecordDurationMax = onRecordDurationMax;
        sinceFrame = interval;
        recorded = 0;
        recording = true;
    }

    public void StopRecord() => recording = false;

    void Tick()
    {
        if (!recording) return;
        sinceFrame += Time.deltaTime;
        recorded += Time.deltaTime;
        if (sinceFrame >= interval)
        {
            sinceFrame -= interval;
            m_GifRecorder.recorderCom.Frames.Enqueue(new RenderTexture(m_Width, m_Height, 24));
        }
        onRecordProgress?.Invoke(recorded / duration);
        if (recorded < duration) return;
        StopRecord();
        onRecordDurationMax?.Invoke();
    }

    /// <summary>Writes the queued frames to SaveFolder/name.gif, in the palette mapped on ProGifEncoder if any.</summary>
    public void StopAndSaveRecord(Action onRecorderPreProcessingDone, Action<int, float> onFileSaveProgress, Action<int, string> onFileSaved, string optionalGifFileName = "")
    {
        StopRecord();
        onRecorderPreProcessingDone?.Invoke();
        var folder = m_GifRecorder.recorderCom.SaveFolder;
        if (folder != "") Directory.CreateDirectory(folder);
        var name = optionalGifFileName == "" ? "GIF_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") : optionalGifFileName;
        var path = Path.Combine(folder, name + ".gif");
        var blank = new Rgba32(0, 0, 0, 255);
        using (var gif = new Image<Rgba32>(m_Width, m_Height, blank))
        {
            for (var i = 1; i < m_GifRecorder.recorderCom.Frames.Count; i++) gif.Frames.CreateFrame(blank);
            gif.Metadata.GetGifMetadata().RepeatCount = (ushort)Math.Max(0, loop);
            foreach (var frame in gif.Frames) frame.Metadata.GetGifMetadata().FrameDelay = (int)Math.Round(interval * 100);
            var encoder = new GifEncoder();
            if (ProGifEncoder.mapped.Count > 0)
                encoder.Quantizer = new PaletteQuantizer(ProGifEncoder.mapped.Select(c => Color.FromRgb(c.r, c.g, c.b)).ToArray(), new QuantizerOptions { Dither = null });
            gif.SaveAsGif(path, encoder);
        }
        onFileSaveProgress?.Invoke(0, 1f);
        onFileSaved?.Invoke(0, path);
    }
}

public class Frame
{
    public Color32[] Data;
    public int Width, Height;
}

public class ProGifEncoder
{
    internal static readonly List<Color32> mapped = new List<Color32>();

    public static byte[] m_ColorTab;

    public static void ClearColorMap() => mapped.Clear();
    public static void MapColor(Color32 color) => mapped.Add(color);

    public ProGifEncoder(int repeat, int quality, int transparentColorRange, Action<int, float> onProgress) { }

    public void SetTransparencyColor(Color32 color32, byte colorRange) { }

    /// <summary>The colour table (RGB triples, up to 256) of the frame's distinct colours.</summary>
    public byte[] ThrowawayOneTimeEncode(Frame frame)
    {
        var table = new byte[768];
        var i = 0;
        foreach (var c in frame.Data.Select(c => (c.r, c.g, c.b)).Distinct().Take(256))
        {
            table[i++] = c.r;
            table[i++] = c.g;
            table[i++] = c.b;
        }
        return table;
    }
}
