/*
 * Gathers the game's tuning numbers, colours, prefabs, textures and content lists into one
 * ScriptableObject, reached through a static property that fills itself on first use. The first
 * read of Instance loads the Resources asset named Settings and caches it in the private field,
 * and later reads return that same object. Nested serializable classes group related values; they
 * are stored inside the same asset and created with defaults at declaration, so each group object
 * exists even on a fresh asset.
 */
using System;
using CookGame.Scripts.Cook;
using DG.Tweening;
using UnityEngine;

namespace CookGame.Scripts.Misc
{
    /// <summary>
    /// Game-wide settings and content lists, loaded once from the "Settings" asset.
    /// </summary>
    public class Settings : ScriptableObject
    {
        private static Settings instance;
        /// <summary>
        /// The ??= assigns only when instance is null, and Resources.Load returns null when no
        /// asset has that name. A missing asset therefore leaves instance null, and every later
        /// read retries the load.
        /// </summary>
        public static Settings Instance => instance ??= Resources.Load<Settings>("Settings");

        /// <summary>
        /// Progression is a single reference, separate from AllProgressions; nothing here requires
        /// it to be one of that array's entries.
        /// </summary>
        public ProgressionDef Progression;
        public ProgressionDef[] AllProgressions = new ProgressionDef[0];
        public bool ProgressionIsFullGame = true;
        public RecipeDef[] Recipes = new RecipeDef[0];
        /// <summary>
        /// GarbageCookDef is held on its own, apart from the SpecialCookDefs array, although
        /// CookDef also has a SpecialType value of Garbage.
        /// </summary>
        public CookDef[] SpecialCookDefs = new CookDef[0];
        public CookDef GarbageCookDef;

        /// <summary>
        /// By default the left edge is -5 and the right 4, the bottom -4 and the top 1, so left is
        /// below right and bottom is below top in value.
        /// </summary>
        public int PlayAreaEdgeLeft = -5;
        public int PlayAreaEdgeRight = 4;
        public int PlayAreaEdgeTop = 1;
        public int PlayAreaEdgeBottom = -4;
        /// <summary>
        /// PlaybackSpeed is created with new() at declaration, so its BpmValues array exists before
        /// any asset data is applied.
        /// </summary>
        public PlaybackSpeedSettings PlaybackSpeed = new();
        public float DroneHeightLow;
        public float DroneHeightHigh;
        public int DroneChargePerCycle;
        public float DronePropellerSpeed;
        public float ConveyorBeltSpeed;
        public float RequirementsMetDelay;

        /// <summary>
        /// IngredientEasing through TimelineScrollEasing use EasingFunction.Ease, while
        /// BumpTweenEase and the other Ease fields below use DG.Tweening's Ease. The two types
        /// share a short name but are not interchangeable.
        /// </summary>
        public EasingFunction.Ease IngredientEasing;
        public EasingFunction.Ease MoveEasing;
        public EasingFunction.Ease RotateEasing;
        public EasingFunction.Ease TimelineScrollEasing;
        public float BumpTweenAmplitude;
        public float BumpTweenDuration;
        /// <summary>
        /// Here the unqualified Ease resolves through the using directive to DG.Tweening's type.
        /// </summary>
        public Ease BumpTweenEase;
        public float MenuFadeInDuration;
        public float MenuFadeOutDuration;
        public float MenuHighlightTweenDuration;
        public Ease MenuHighlightEase;
        public float AdjustedMenuItemRowHeight;
        public float AdjustedMenuLowestY;
        public float LevelFadeInDuration;
        public float LevelFadeOutDuration;
        public float PostHistogramDelay;
        public float HistogramAnimateDuration;
        public Ease HistogramAnimateEase;
        public float FloorIndicatorDuration;
        public Ease FloorIndicatorEase;
        public float OverheadUiFadeInDuration;
        public float OverheadUiFadeOutDuration;
        public float PromptBlinkDurationOn;
        public float PromptBlinkDurationOff;
        public float MsgConsDefaultDuration;
        public float DoubleRestartAutoDelay;
        public int DoubleRestartCancelDelay;
        public int LevelMessageNarrowCutoffCharCount;
        public float LevelMessageNarrowWidth;
        public float LevelMessageWideWidth;

        /// <summary>
        /// Every Color field without an initializer starts at (0,0,0,0), which is fully
        /// transparent, unlike CookDef.IconTint, which starts white.
        /// </summary>
        public Color CursorWallRegularColor;
        public Color CursorWallEditColor;
        public Color CursorWallLinkBotValidColor;
        public Color CursorWallLinkBotInvalidColor;
        public Color CursorWallMoveValidColor;
        public Color CursorWallMoveInvalidColor;
        public Color CursorIconLinkBotValidColor;
        public Color CursorIconLinkBotInvalidColor;
        public Color CursorIconMoveValidColor;
        public Color CursorIconMoveInvalidColor;
        public Color FloorIndicatorMinColor;
        public Color FloorIndicatorMaxColor;
        public Color FreshnessMinColor;
        public Color FreshnessMaxColor;
        public Color HistogramCurrent;
        public Color HistogramOther;
        public Color MenuItemConstrainedOk;
        public Color MenuItemConstrainedZero;
        public Color MsgConsErrorColor;
        public Color MsgConsGrayColor;
        public Color MsgConsInfoColor;
        public Color MsgConsWarningColor;
        public Color TimelineActiveColor;
        public Color TimelineActiveColorGenerated;
        public Color TimelineDefaultColor;
        public Color TimelineDefaultColorGenerated;
        public Color TimelineInactiveColor;
        public Color TimelineInactiveColorGenerated;
        public Color UiDefaultBorderColor;
        public Color UiDefaultTextColor;
        public Color UiTutorialBorderColor;
        public Color UiTutorialTextColor;
        public Color UndoActiveColor;
        public Color UndoInactiveColor;
        /// <summary>
        /// There are four theme fields, one for each region value of LocationType: Europe, Asia,
        /// Americas and Egypt. The alias America has the same value as Americas.
        /// </summary>
        public ColorTheme EuropeTheme;
        public ColorTheme AsiaTheme;
        public ColorTheme AmericasTheme;
        public ColorTheme EgyptTheme;

        /// <summary>
        /// Unity stores these fields by name, so renaming a field loses the value it holds in
        /// existing assets.
        /// </summary>
        public GameObject PlatterPrefab;
        public GameObject NonMovableIndicator;
        public GameObject ActionIconBuyPrefab;
        public GameObject ActionIconMovePrefab;
        public GameObject ActionIconPickUpPrefab;
        public GameObject ActionIconPutDownPrefab;
        public GameObject ActionIconRotatePrefab;
        public GameObject ActionIconSecondaryPrefab;
        public GameObject ActionIconSellPrefab;
        public GameObject ActionIconWaitPrefab;
        public GameObject ActionIconGenericPrefab;
        public GameObject ActionIconEmptyPrefab;
        public GameObject ActionLiftPrefab;
        public GameObject ActionChargePrefab;
        public GameObject ActionMoveUpPrefab;
        public GameObject ActionMoveDownPrefab;
        public GameObject ActionMoveLeftPrefab;
        public GameObject ActionMoveRighPrefab;
        public GameObject TimelineItemPrefab;
        public GameObject TimelineRowPrefab;
        public GameObject NewTimelineItemPrefab;
        public GameObject TutorialObjectiveListItem;
        public GameObject ControlsItem;
        public GameObject StatsMetric;
        public GameObject UndoEntryListPrefab;

        /// <summary>
        /// These texture fields, like the GameObject fields above, are asset references and stay
        /// null until assigned.
        /// </summary>
        public Texture MenuLinkBotTexture;
        public Texture MenuMoveTexture;
        public Texture MenuProgramGenericTexture;
        public Texture MenuProgramMoveTexture;
        public Texture MenuProgramWaitTexture;

        /// <summary>
        /// The Vector2 values start at (0,0), and the numbers after them at 0, until set in the
        /// asset.
        /// </summary>
        public Vector2 TimelineItemSize;
        public Vector2 TimelineItemMargin;
        public Vector2 OverheadUiTempPos;
        public Vector2 OverheadUiArrowOvershoot;
        public float TimelineMouseXOffset;
        public float TimelineReferenceScreenWidth;
        public float TimelineScrollCutoff;
        public int MaxUndoEntriesInList;

        /// <summary>
        /// Each group is created with new() at declaration, so reading a member such as
        /// SoundSettings.OverrideIndex needs no null check on the group.
        /// </summary>
        public FBSettingsData FBSettings = new();
        public TkSettingsData TkSettings = new();
        public SoundSettingsData SoundSettings = new();
        public MainMenuSettingsData MainMenuSettings = new();
        public MouseSettingsData MouseSettings = new();
        public TimelineSettingsData TimelineSettings = new();
        public TimelineAutoSnapSettingsData TimelineAutoSnapSettings = new();
        public TimelineIconsData TimelineIcons = new();
        public LevelAndSaveSelectionSettingsData LevelAndSaveSelectionSettings = new();
        public GifSettingsData GifSettings = new();

        /// <summary>
        /// Base URL of the score server; empty means no server.
        /// </summary>
        public string ScoreServerUrl = "";

        /// <summary>
        /// The nested groups are plain serializable classes, not assets of their own, so their
        /// values live inside this Settings asset.
        /// </summary>
        [Serializable]
        public class PlaybackSpeedSettings
        {
            /// <summary>
            /// Starts as an empty array, not null, so code that indexes it has to allow for zero
            /// entries.
            /// </summary>
            public int[] BpmValues = new int[0];
        }

        [Serializable]
        public class FBSettingsData
        {
            /// <summary>
            /// The event and parameter names are strings that stay null until set in the asset.
            /// </summary>
            public string Event_sfx_AmbDefault;
            public string Event_sfx_SpeedNoise;
            public string Event_sfx_Generic;
            public string Event_sfx_DishSell;
            public string Event_sfx_DishSellRiser;
            public string Event_sfx_BotMove;
            public string Event_sfx_BotTurn;
            public string Event_sfx_BotPickUp;
            public string Event_sfx_BotPutDown;
            public string Event_sfx_DroneLift;
            public string Event_sfx_DroneLand;
            public string Event_sfx_ManualSecondary;
            public string Event_sfx_RecipeMaterialize;
            public string Param_SellCount;
            public string Param_SellPercentage;
            /// <summary>
            /// Seed and DishSellRiserStartPercentage are the only numbers in this group of names.
            /// </summary>
            public float Seed;
            public int DishSellRiserStartPercentage;
        }

        [Serializable]
        public class TkSettingsData
        {
            public string Event_BotBuy;
            public string Event_BotManual;
            public string Event_BotSell;
            public string Event_BotFail;
            public string Event_BotMove;
            public string Event_BotRight;
            public string Event_BotLeft;
        }

        [Serializable]
        public class SoundSettingsData
        {
            /// <summary>
            /// Both clip arrays start empty rather than null.
            /// </summary>
            public AudioClip[] NewSfx = new AudioClip[0];
            public AudioClip[] RegularSfx = new AudioClip[0];
            /// <summary>
            /// OverrideIndex and every Index field start at -1, which is outside the valid range of
            /// any array, while each matching Offset starts at 0.
            /// </summary>
            public int OverrideIndex = -1;
            public int ScaleIndex;
            public int ConcurrentPlayingCap;
            public float MusicFadeDuration;
            public float MusicFadeFactor;
            public int TurnLeftIndex = -1;
            public int TurnLeftOffset;
            public int TurnRightIndex = -1;
            public int TurnRightOffset;
            public int BuyIndex = -1;
            public int BuyOffset;
            public int SellIndex = -1;
            public int SellOffset;
            public int PickUpIndex = -1;
            public int PickUpOffset;
            public int PutDownIndex = -1;
            public int PutDownOffset;
            public int WaitIndex = -1;
            public int WaitOffset;
            public int MoveIndex = -1;
            public int MoveOffset;
            public int RecipeFinishAllIndex = -1;
            public int RecipeFinishAllOffset;
            public int RecipeStartAllIndex = -1;
            public int RecipeStartAllOffset;
            public int RecipeManualSecondaryIndex = -1;
            public int RecipeManualSecondaryOffset;
        }

        [Serializable]
        public class MainMenuSettingsData
        {
            /// <summary>
            /// These five menu colours each start at (0,0,0,0) until set.
            /// </summary>
            public Color DefaultColor;
            public Color HighlightColor;
            public Color NonInteractableColor;
            public Color OptionDefaultColor;
            public Color OptionHighlightColor;
        }

        [Serializable]
        public class MouseSettingsData
        {
            /// <summary>
            /// The two tooltip durations, the delay and the offset all start at zero.
            /// </summary>
            public float TooltipFadeInDuration;
            public float TooltipFadeOutDuration;
            public float TooltipDelay;
            public Vector2 TooltipOffset;
        }

        [Serializable]
        public class TimelineSettingsData
        {
            public float DragLerpFactor;
            public float LabelOffset;
        }

        [Serializable]
        public class TimelineAutoSnapSettingsData
        {
            public float XOffset;
            public float TopYOffset;
            public float BottomYOffset;
            public float Duration;
            /// <summary>
            /// The field shares the name Ease with its DG.Tweening type.
            /// </summary>
            public Ease Ease;
        }

        [Serializable]
        public class TimelineIconsData
        {
            /// <summary>
            /// These three textures are fields separate from the Menu...Texture fields on Settings
            /// itself.
            /// </summary>
            public Texture TimelineIconMove;
            public Texture TimelineIconRotate;
            public Texture TimelineIconGeneric;
        }

        [Serializable]
        public class LevelAndSaveSelectionSettingsData
        {
            /// <summary>
            /// SaveMissingBorderColor is the one colour in this group with no level counterpart.
            /// </summary>
            public Color LevelActiveBorderColor;
            public Color LevelDefaultBorderColor;
            public Color SaveActiveBorderColor;
            public Color SaveDefaultBorderColor;
            public Color SaveMissingBorderColor;
        }

        [Serializable]
        public class GifSettingsData
        {
            /// <summary>
            /// Width, Height, FramesPerSecond and the two frame bounds are integers starting at 0,
            /// while CyclesPerMinute is the group's only float.
            /// </summary>
            public int Width;
            public int Height;
            public int FramesPerSecond;
            public float CyclesPerMinute;
            public int TempStartFrame;
            public int TempEndFrame;
        }
    }
}
