/*
 * Records one stretch of the level's program playback as an animated GIF and saves it to the
 * desktop. Becoming active starts a recording: entities are gathered and reset, every cycle before
 * the record range is played through at once, and a clone of the main camera renders into its own
 * texture for ProGifManager. Each Update then advances a fractional cycle counter by one GIF frame
 * and drives command Enter, Lerp and Exit on every entity until the end cycle is reached.
 * StopRecording palettizes and diffs the captured frames with shader materials, saves the file and
 * resets the level; the save callback reveals an OK button that leaves the screen.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.Phases;
using GameCore.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Rect = UnityEngine.Rect;

namespace GameCore.Models
{
    public class GifExporter : WindowedGameModel
    {
        /// <summary>
        /// When true, the SaveRenderTextures overloads write up to three frames of each processing
        /// stage to PNG files; when false they return at once.
        /// </summary>
        private bool debugSaveRenderTextures = false;
        private bool recording;
        public bool CustomExport;


        /// <summary>
        /// Set once the encoder's color table has been filled for the current recording;
        /// StartRecording clears it so the next recording Update refills it.
        /// </summary>
        private bool cached;
        /// <summary>
        /// Playback position in cycles: the integer part is the command cycle and the fraction is
        /// how far through that cycle the lerp has got.
        /// </summary>
        private float totalCycleValue;
        /// <summary>
        /// Index of the command cycle currently applied to entities; it is -1 before the first
        /// cycle has been entered.
        /// </summary>
        private int cmdIndex;
        /// <summary>
        /// Recorded cycles run from recordCycleStart up to, but not including, recordCycleEnd.
        /// </summary>
        private int recordCycleStart;
        private int recordCycleEnd;
        /// <summary>
        /// Number of Updates to skip after recording starts before playback begins to advance.
        /// </summary>
        private int waitCounter;

        private Camera gifCamera;

        private Material gifDiffMaterial;
        private Material gifPaletteMaterial;

        private Color transparentColor;
        private byte[] gifColorMap;
        /// <summary>
        /// Entities driven during recording, in the order their commands are applied within each
        /// cycle.
        /// </summary>
        private CookEntity[] entities;


        private TextMeshProUGUI messageDescription;
        private GameObject okButtonParent;
        private Button okButton;

        public GifExporter() : base(false, true)
        {}

        protected override string GetViewMarkerTag()
        {
            return "GifMessage";
        }

        protected override void Init()
        {
            base.Init();

            ProGifManager.Instance.Clear();

            // Pure green is registered as the encoder's transparent color, and DiffBlit hands the
            // same color to the diff material as its replace color.
            transparentColor = new Color32(0, 255, 0, 255);
            ProGifManager.Instance.SetTransparent(transparentColor, 0);
            ProGifManager.Instance.SetRecordSettings(false, GameModel.Settings.GifSettings.Width, GameModel.Settings.GifSettings.Height, 60, GameModel.Settings.GifSettings.FramesPerSecond, 0, 1);

            // These lookups need children named MessageDescription and GifMessageInstructions
            // under the view; the OK button is the first Button found under the latter.
            messageDescription = View.transform.Find("MessageDescription", true).GetComponent<TextMeshProUGUI>();
            okButtonParent = View.transform.Find("GifMessageInstructions", true).gameObject;
            okButton = okButtonParent.GetComponentInChildren<Button>();
        }

        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            // Every change of activation resets the message and hides the OK button, but only
            // becoming active starts a new recording.
            messageDescription.text = "Exporting GIF...";
            okButtonParent.SetActive(false);
            if (active)
                StartRecording();
        }

        protected override void Update()
        {
            base.Update();
            // The color table is filled on the first Update of a recording rather than inside
            // StartRecording.
            if (recording && !cached)
            {
                CacheColorMapFromBaked();
            }

            if (recording)
                MoveObjects();

            // The OK button is shown only after the GIF has been saved, so this is the way off the
            // screen; a custom export goes to the "gifCustomExport" state instead of moving
            // forward.
            if (okButtonParent.activeInHierarchy && (input.GetButtonDown(RewiredAction.Select) || MouseClickOnButton(okButton.gameObject)))
            {
                if (CustomExport)
                    Transition("gifCustomExport");
                else
                    TransitionForward();
            }
        }

        private void MoveObjects()
        {
            // StartRecording sets waitCounter to 2, so playback first advances on the third Update
            // of a recording.
            if (waitCounter > 0)
            {
                waitCounter--;
                return;
            }

            // Each Update counts as one GIF frame: at 120 cycles per minute and 20 frames per
            // second, cyclesPerSecond is 2 and nextCycle is 0.1, so one cycle spans ten frames.
            var cyclesPerSecond = GameModel.Settings.GifSettings.CyclesPerMinute / 60f;
            var nextCycle = cyclesPerSecond / GameModel.Settings.GifSettings.FramesPerSecond;
            totalCycleValue += nextCycle;
            var cycleForTotal = (int)Mathf.Floor(totalCycleValue);
            // If nextCycle exceeds 1 several cycle boundaries can be crossed in one frame, so each
            // crossed cycle is finished (lerp to 1, exit) and the next one entered (lerp from 0)
            // in turn.
            while (cycleForTotal > cmdIndex)
            {
                // The cycle just before recordCycleStart was already exited by
                // ForwardToRecordCycleStart, so it is not finished twice; with a start of 5,
                // cmdIndex 4 is skipped here and cycle 5 is entered.
                if (cmdIndex >= recordCycleStart)
                {
                    PerformCommandsLerp(1f);
                    PerformCommandsExit();
                }
                cmdIndex++;
                // Stopping as cmdIndex reaches recordCycleEnd makes recordCycleEnd-1 the last
                // cycle shown.
                if (cmdIndex >= recordCycleEnd)
                {
                    StopRecording();
                    return;
                }
                PerformCommandsEnter();
                PerformCommandsLerp(0);
            }
            // The fractional part is the progress into the current cycle, so a total of 5.3 lerps
            // cycle 5 to 0.3.
            PerformCommandsLerp(totalCycleValue % 1);
        }

        private void PerformCommandsLerp(float lerp)
        {
            // Entities with no command for this cycle are skipped; the raw progress is reshaped by
            // the command's easing function over 0 to 1 before Lerp applies it to the entity's
            // cook object.
            entities.Each(x => x.CommandFor(cmdIndex)?.Lerp(x.CookObject, EasingFunction.GetEasingFunction(x.CommandFor(cmdIndex).Easing()).Invoke(0, 1, lerp)));
        }

        private void PerformCommandsEnter()
        {
            entities.Each(x => x.CommandFor(cmdIndex)?.Enter(x.CookObject, true, null));
        }

        private void PerformCommandsExit()
        {
            entities.Each(x => x.CommandFor(cmdIndex)?.Exit(x.CookObject, true));
        }

        private void CacheColorMapFromBaked()
        {
            // The save folder is set to the user's desktop before the color table is filled.
            ProGifManager.Instance.m_GifRecorder.recorderCom.SaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // The encoder's shared color table becomes a new 768-byte array, room for 256 RGB
            // triples, filled from the baked map so every frame uses one fixed palette; color i
            // takes bytes 3i to 3i+2.
            ProGifEncoder.m_ColorTab = new byte[768];
            gifColorMap = ProGifEncoder.m_ColorTab;
            for (var i = 0; i < BakedColorMap.CachedMap.Length; i++)
            {
                var col = BakedColorMap.CachedMap[i];
                gifColorMap[3 * i] = col.r;
                gifColorMap[3 * i + 1] = col.g;
                gifColorMap[3 * i + 2] = col.b;
            }
            cached = true;
        }

        private void CacheColorMapDynamically()
        {
            // Runs only once a frame has been captured and the recorder component exists; the
            // first frame is read back into a CPU texture and passed through a one-off encode
            // whose returned table becomes gifColorMap.
            if (ProGifManager.Instance.m_GifRecorder.Frames.Any() && ProGifManager.Instance.m_GifRecorder.recorderCom != null)
            {
                ProGifManager.Instance.m_GifRecorder.recorderCom.SaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var tempProGifEncoder = new ProGifEncoder(-1, 1, 0, null);
                var firstRenderTexture = ProGifManager.Instance.m_GifRecorder.Frames.First();

                var textureTmp = new Texture2D(firstRenderTexture.width, firstRenderTexture.height, TextureFormat.RGBA32, false)
                {
                    hideFlags = HideFlags.HideAndDontSave,
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = FilterMode.Point,
                    anisoLevel = 0
                };

                RenderTexture.active = firstRenderTexture;

                // The read rectangle is centred, but the texture matches the render texture's
                // size, so the offset is zero and the whole frame is read.
                textureTmp.ReadPixels(new Rect((firstRenderTexture.width - textureTmp.width) / 2, (firstRenderTexture.height - textureTmp.height) / 2, textureTmp.width, textureTmp.height), 0, 0);
                RenderTexture.active = null;

                tempProGifEncoder.SetTransparencyColor(transparentColor, 0);

                var frame = new Frame
                {
                    Data = textureTmp.GetPixels32(),
                    Height = textureTmp.height,
                    Width = textureTmp.width
                };

                Debug.LogError("Set color map!!!");
                gifColorMap = tempProGifEncoder.ThrowawayOneTimeEncode(frame);
                cached = true;
            }
        }

        private void DebugOutputColorMap(byte[] colorMap)
        {
            var colors = new System.Collections.Generic.List<Color32>();
            var sb = new StringBuilder();
            for (var i = 0; i < colorMap.Length / 3; i++)
            {
                colors.Add(new Color32(colorMap[3 * i], colorMap[3 * i + 1], colorMap[3 * i + 2], 255));
            }
            // Sorting by r, then g, then b: the weights 1000000 and 1000 keep the channels apart
            // because each is at most 255, so (1,2,3) gives 1002003.
            colors.OrderBy(x => x.r * 1000000 + x.g * 1000 + x.b).Each(x =>  sb.Append($"\n({x.r},{x.g},{x.b})"));
            Debug.LogError($"All colors:\n {sb}");
        }

        private static CookEntity CreateRecipeAutoMake()
        {
            return new CookEntityFactory().Build(CookGame.Scripts.Cook.CookEntityType.RecipeAutoMake);
        }

        private void StartRecording()
        {
            recording = true;
            waitCounter = 2;
            cached = false;
            var programmables = new[] {CreateRecipeAutoMake()};
            // Entities of every existing cook object are joined with a freshly built
            // RecipeAutoMake entity; Union drops duplicates, and ordering by position in
            // PlaybackPhase.CookEntityOrder fixes the command order, with types absent from that
            // list (index -1) placed first.
            var all = CookObjects.All().Select(x => x.Entity).NotNull();
            entities = programmables.Union(all)
                .OrderBy(x => Array.IndexOf(PlaybackPhase.CookEntityOrder, x.GetType())).ToArray();
            // Reset, rewind to cycle -1 and fast-forward all happen before ProGifManager starts,
            // so the first captured frame is already at the record start cycle.
            ResetAllToStart();
            totalCycleValue = 0;
            cmdIndex = -1;
            ComputeRecordStartAndEnd();
            ForwardToRecordCycleStart();

            var rt = new RenderTexture(ProGifManager.Instance.m_Width, ProGifManager.Instance.m_Height, 24);
            // A cloned camera renders into its own texture, so the on-screen camera is left
            // unchanged; FinalizeWithText destroys the clone and its texture.
            gifCamera = UnityEngine.Object.Instantiate(CameraHolder.Camera.gameObject).GetComponent<Camera>();
            // If the clone has post-processing it switches to SMAA; CopyFrom then copies the
            // on-screen camera's settings, and the target texture is set only afterwards so
            // CopyFrom cannot replace it.
            var postProcessLayer = gifCamera.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>();
            if (postProcessLayer != null)
                postProcessLayer.antialiasingMode = UnityEngine.Rendering.PostProcessing.PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
            gifCamera.CopyFrom(CameraHolder.Camera);
            gifCamera.targetTexture = rt;
            // StopRecording is also handed to the recorder here as a callback.
            ProGifManager.Instance.StartRecord(gifCamera, null, StopRecording, true);
        }

        private void ResetAllToStart()
        {
            entities.Each(x => x?.ResetToStart());
        }

        private void ComputeRecordStartAndEnd()
        {
            if(CustomExport)
            {
                // A custom export records exactly the cycle range stored in the GIF settings.
                recordCycleStart = GameModel.Settings.GifSettings.TempStartFrame;
                recordCycleEnd = GameModel.Settings.GifSettings.TempEndFrame;
                return;
            }
            // Otherwise the recording skips to the second pass of the loop and covers one program
            // length taken from the first programmable: earliest LoopStart 3 and length 8 give
            // cycles 11 to 18.
            var startOfLoop = CookObjects.AllProgrammables().Min(x => x.LoopStart);
            var oneLoop = CookObjects.AllProgrammables().First().PureProgramLength();
            recordCycleStart = startOfLoop + oneLoop;
            recordCycleEnd = recordCycleStart + oneLoop;
        }

        private void ForwardToRecordCycleStart()
        {
            // Each cycle before the record start is entered, completed and exited at once; with a
            // start of 5, cycles 0 to 4 run, leaving cmdIndex 4 and totalCycleValue 5; with a
            // start of 0 nothing runs and totalCycleValue stays 0.
            while (cmdIndex < recordCycleStart-1)
            {
                cmdIndex++;
                PerformCommandsEnter();
                PerformCommandsLerp(1f);
                PerformCommandsExit();
            }
            totalCycleValue = cmdIndex + 1;
        }

        private void SaveRenderTextures(string prefix, RenderTexture[] rts)
        {
            if (!debugSaveRenderTextures)
                return;
            var max = 3;
            for (var index = 0; index < Mathf.Min(max, rts.Length); index++)
                SaveRenderTexture.Save(rts[index], $@"c:\Users\devuser\Desktop\rendertextures\tex_{prefix}_{index:D3}.png");
        }

        private void SaveRenderTextures(string prefix, RenderTexture rt)
        {
            SaveRenderTextures(prefix, new[] {rt});
        }

        private void SaveRenderTextures(string prefix, Texture2D texture2D)
        {
            if (!debugSaveRenderTextures)
                return;
            SaveRenderTexture.Save(texture2D, $@"c:\Users\devuser\Desktop\rendertextures\tex_{prefix}_0.png");
        }

        private byte AdjustByte(byte b)
        {
            // Maps a gamma-space byte to linear space: 128 becomes 0.502, then about 0.216, then
            // 55.
            return (byte)Mathf.RoundToInt(Mathf.GammaToLinearSpace(b / 255f) * 255f);
        }

        private void StopRecording()
        {
            // Clearing this first stops MoveObjects and the color-table step from running in later
            // Updates.
            recording = false;
            var now = DateTime.Now.Ticks;
            var prefix = $"{now}";
            ProGifManager.Instance.StopRecord();
            var renderTextures = ProGifManager.Instance.m_GifRecorder.Frames;

            var sw = new Stopwatch();
            sw.Start();

            if(gifPaletteMaterial == null)
                gifPaletteMaterial = Resources.Load<Material>("GifMaterials/GifPaletteMaterial");

            // The encoder's color map is rebuilt from the baked palette, and the palette shader
            // gets a 3D lookup built from the linear copy of the same colors.
            ProGifEncoder.ClearColorMap();
            for (var i = 0; i < BakedColorMap.CachedMap.Length; i++)
            {
                ProGifEncoder.MapColor(BakedColorMap.CachedMap[i]);
            }
            var colorMapTexture3D = PaletteShader.SetupTexture3D(BakedColorMap.CachedMapLinear);
            sw.Restart();

            gifPaletteMaterial.SetTexture("colourReferenceTexture", colorMapTexture3D);
            // Linear scratch texture with the frames' size, depth and format; each frame is copied
            // into it and blitted back through the palette material, since a blit cannot read and
            // write the same render texture.
            var tempTex = new RenderTexture(renderTextures[0].width, renderTextures[0].height, renderTextures[0].depth, renderTextures[0].format, RenderTextureReadWrite.Linear);
            SaveRenderTextures(prefix + "_1original_", renderTextures);
            for (var i = renderTextures.Length - 1; i >= 0; i--)
            {
                Graphics.Blit(renderTextures[i], tempTex);
                Graphics.Blit(tempTex, renderTextures[i], gifPaletteMaterial);
            }
            SaveRenderTextures(prefix + "_2palettized_", renderTextures);

            DiffBlit(sw, renderTextures, prefix, tempTex);
            UnityEngine.Object.Destroy(tempTex);
            // One queued frame is dequeued from the recorder component before the file is saved.
            ProGifManager.Instance.m_GifRecorder.recorderCom.Frames.Dequeue();

            sw.Restart();
            var date = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            // The file name joins the level's food names, a timestamp and three blackboard
            // metrics: program size (i), total cycles (c) and bot area (a).
            var gifName = $"Neon Noodles - {Phases.MessagePhase.RequirementFoodNames(FSM.GameStateBlackboard.Level)} ({date}, {UI.Blackboard.BBMetricProgramSize}i, {UI.Blackboard.BBMetricTotalCycles}c, {UI.Blackboard.BBMetricBotArea}a)";
            // FinishedRecording runs from the save callback; sw was restarted just above, so its
            // reading covers the save alone.
            ProGifManager.Instance.StopAndSaveRecord(null, null, (i, s) => { FinishedRecording(sw, gifName); }, gifName);

            // The level is put back afterwards: entities reset, objects that can be picked up
            // destroyed with their views, and blackboard metrics cleared, which is why the name
            // read them first.
            ResetAllToStart();
            CookObjects.All(x => x.CookDef.CanBePickedUp).ToArray().Each(x =>
            {
                x.OnDestroy();
                x.DestroyView();
            });
            UI.Blackboard.ResetBB();
        }

        private void PalettizeColorMap(RenderTexture[] renderTextures, string prefix)
        {
            // The color map is laid out as a square texture whose side is the square root of the
            // color count, 16 for 256 colors; pixel (x, y) holds color x*root+y.
            var root = Mathf.RoundToInt(Mathf.Sqrt(gifColorMap.Length / 3));
            var rt = new RenderTexture(root, root, renderTextures[0].depth, renderTextures[0].format, RenderTextureReadWrite.sRGB);
            var texture2D = new Texture2D(root, root, TextureFormat.RGBA32, false);
            for(var x = 0; x < root; x++)
            {
                for(var y = 0; y < root; y++)
                {
                    var index = x * root + y;
                    texture2D.SetPixel(x, y, new Color32(gifColorMap[3*index], gifColorMap[3*index+1], gifColorMap[3*index+2], 255));
                }
            }
            texture2D.Apply();
            // The square is pushed through the palette material and read back so each string line
            // can pair a map color with the shader's result for it.
            Graphics.Blit(texture2D, rt, gifPaletteMaterial);


            SaveRenderTextures(prefix + "_7colormap3_", texture2D);
            SaveRenderTextures(prefix + "_7colormap4_", rt);


            var sb = new StringBuilder();
            var finalTex = new Texture2D(root, root, TextureFormat.RGBA32, false);
            RenderTexture.active = rt;
            finalTex.ReadPixels(new Rect(0, 0, 16, 16), 0,0);
            finalTex.Apply();
            var pixs = finalTex.GetPixels32();
            RenderTexture.active = null;
            for(var index = 0; index < pixs.Length; index++)
            {
                int x = index % 16;
                int y = index / 16;
                // GetPixels32 is row-major, so x*16+y reads pixel (y, x), which holds color
                // y*16+x, that is, index; index 2 gives x 2, y 0 and pixelIndex 32, the pixel (0,
                // 2) holding color 2.
                int pixelIndex = x * 16 + y;
                sb.Append($"\n{index}: ({gifColorMap[index*3]},{gifColorMap[index*3+1]},{gifColorMap[index*3+2]}) - ({pixs[pixelIndex].r},{pixs[pixelIndex].g},{pixs[pixelIndex].b})");
            }
        }

        private bool MouseClickOnButton(GameObject button)
        {
            // True only on the frame the left mouse button goes down while the pointer is over the
            // button.
            return button.IsMouseOverThis() && input.GetButtonDown(RewiredAction.MouseLeft);
        }

        private void FinishedRecording(Stopwatch sw, string gifName)
        {
            // Runs from the save callback, so the OK button appears only after the file has been
            // written.
            FinalizeWithText("An animated GIF has been saved to your desktop.\n\n");
            Debug.LogError($"Saving gif took {sw.ElapsedMilliseconds / 1000f}, file:{gifName}");

            NNA.GifExported();
        }

        private void FinalizeWithText(string text)
        {
            messageDescription.text = text;
            okButtonParent.SetActive(true);
            UnityEngine.Object.Destroy(gifCamera.targetTexture);
            UnityEngine.Object.Destroy(gifCamera.gameObject);
        }

        private void DiffBlit(Stopwatch sw, RenderTexture[] renderTextures, string prefix, RenderTexture tempTex)
        {
            sw.Restart();
            // The diff material is loaded on first use and given the transparent color as its
            // replace color.
            if(gifDiffMaterial == null)
            {
                gifDiffMaterial = Resources.Load<Material>("GifMaterials/GifDiffMaterial");
                gifDiffMaterial.SetColor("_ReplaceColor", transparentColor);
            }
            // This goes backwards so that frame i is compared with frame i-1 before that is
            // overwritten; frame i is copied out first, as a blit cannot read and write the same
            // render texture. Frames 0 and 1 stay whole.
            for (var i = renderTextures.Length - 1; i >= 2; i--)
            {
                gifDiffMaterial.SetTexture("_MainTex2", renderTextures[i - 1]);
                Graphics.Blit(renderTextures[i], tempTex);
                Graphics.Blit(tempTex, renderTextures[i], gifDiffMaterial);
            }
            SaveRenderTextures(prefix + "_3diffed_", renderTextures);
        }
    }
}
