/*
 * Shows one CookObject in the scene. Each frame it copies the model's rotation, position and name
 * onto the transform, spins drone propellers while the drone is lifted, and redraws the cycle bars
 * and freshness labels. SetCookObject has to be called before Start, because Start reads the model
 * to find the canvas texts, bars and propellers and then draws the first state. During playback, a
 * bot's trigger contact publishes a collision event when it touches another view, or an
 * out-of-bounds event when it touches the play-area bounds. Destroying the view also calls the
 * model's OnDestroy.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Settings = CookGame.Scripts.Misc.Settings;

namespace GameCore.Core
{
public class CookObjectView : MonoBehaviour, ICookObjectView
{
    private CookObject Model;

    private Settings Settings => Settings.Instance;

    MeshRenderer MeshRenderer;

    Transform RestPositionOrigin;

    public void SetCookObject(CookObject cookObject)
    {
        Model = cookObject;
    }

    /// <summary>
    /// Only bots react, and only during playback. If a collider carries both components, the
    /// other-view check wins over PlayAreaBounds.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (Model.CookDef.IsBot && GameStateMachine.Instance.IsDuringPlayBack)
        {
            if (other.gameObject.GetComponent<CookObjectView>() != null)
                RedBus.DirectPublish<BotCollisionEvent>(new BotCollisionEvent());
            else if (other.gameObject.GetComponent<PlayAreaBounds>() != null)
                RedBus.DirectPublish<BotOutOfBoundsEvent>(new BotOutOfBoundsEvent());
        }
    }
    

    /// <summary>
    /// Returns the point where a child object rests: the "RestPositionOrigin" child's position when
    /// one exists, otherwise the top centre of the mesh bounds. For example, bounds centre
    /// (2,0.5,3) with y extent 0.5 gives (2,1,3). Both lookups are cached after the first call.
    /// </summary>
    public Vector3 PositionForChild()
    {
        if (RestPositionOrigin == null)
            RestPositionOrigin = transform.Find("RestPositionOrigin");
        if (MeshRenderer == null)
            MeshRenderer = gameObject.GetComponent<MeshRenderer>();
        return RestPositionOrigin != null
            ? RestPositionOrigin.position
            : transform.TransformPoint(Vector3.zero) - transform.position + MeshRenderer.bounds.center +
              new Vector3(0, MeshRenderer.bounds.extents.y, 0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    public void Show() => gameObject.SetActive(true);

    IEnumerable<Text> freshnessTexts;
    IEnumerable<Text> batteryTexts;
    private Transform[] propellers;
    private IEnumerable<Image> cyclesLeftBars;

    // Start is called before the first frame update
    void Start()
    {
        if (Model == null)
        {
            Debug.LogError("No model set for " + name);
        }

        // The canvas lookups run when the object can be picked up, has a battery (MaxBatteryLevel
        // > 0) or has freshness (MaxFreshness > 0). In every other case the bar and freshness
        // collections are never assigned.
        if (!(!Model.CookDef.CanBePickedUp && Model.CookDef.MaxBatteryLevel <= 0) ||
            Model.CookDef.MaxFreshness > 0)
        {
            var canvas = transform.Find("Canvas");
            if (canvas != null)
            {
                var texts = canvas.GetComponentsInChildren<Text>(true);
                var images = canvas.GetComponentsInChildren<Image>(true);
                cyclesLeftBars = images.Where(x => x.name.StartsWith("CyclesLeftBar"));
                // Freshness labels are the texts whose direct parent is named "Freshness". They
                // start hidden until the first display update shows them.
                freshnessTexts = texts.Where(x => x.transform.parent.name == "Freshness");
                freshnessTexts.Each(x => x.gameObject.SetActive(false));
            }
        }

        if (Model.CookDef.MaxBatteryLevel > 0)
        {
            // Any object with MaxBatteryLevel above zero needs a "BatteryCanvas" child, since the
            // Find result is used without a null check.
            batteryTexts = transform.Find("BatteryCanvas").GetComponentsInChildren<Text>();
            batteryTexts.Each(x => x.gameObject.SetActive(false));
        }

        // Propellers are collected only for drone entities, so Update's null-conditional call
        // skips every other object.
        if (Model.Entity is DroneCookEntity) propellers = transform.GetComponentsInChildren<Transform>().Where(x => x.name == "Propeller").ToArray();

        UpdateCyclesAndFreshnessDisplay();
        UpdateBatteryDisplay();
        UpdateFromModel();
    }

    private TextMeshProUGUI botNumberText;

    public void UpdateBotNumber(int botIndex)
    {
        // The text under the "BotOverheadNumber" canvas is looked up once and cached. After that,
        // the index is written as plain digits, e.g. 3 becomes "3".
        if(botNumberText == null) botNumberText = GetComponentsInChildren<Canvas>().FirstOrDefault(x => x.name == "BotOverheadNumber")?.GetComponentInChildren<TextMeshProUGUI>();
        botNumberText.text = $"{botIndex}";
    }
    
    // Update is called once per frame
    void Update()
    {
        UpdateFromModel();

        propellers?.Each(PropellerRotate);

        UpdateCyclesAndFreshnessDisplay();
    }

    void PropellerRotate(Transform propeller)
    {
        // Spins about the local z axis by speed times the game's delta time, and only while the
        // drone is lifted.
        if (((DroneCookEntity) Model.Entity).IsLifted()) propeller.Rotate(0,0,Settings.Instance.DronePropellerSpeed*GameMain.Instance.deltaTime);
    }

    public void UpdateFromModel()
    {
        // Uses the model's rotation combined with its parent's, so a carried object turns with
        // whatever holds it.
        transform.rotation = Model.rotationIncludingParent;
        transform.position = Model.position;
        if (!Model.Name.IsNullOrEmpty()) name = Model.Name;
    }

    protected void OnDestroy()
    {
        Model.OnDestroy();
    }

    public void UpdateBatteryDisplay()
    {
        if (!batteryTexts.Empty() && Model.CookDef.MaxBatteryLevel > 0)
        {
            batteryTexts.Each(x => x.gameObject.SetActive(true));
            // The level is padded to two digits, e.g. 7 shows as "07".
            batteryTexts.Each(x => x.text = Model.BatteryLevel.ToString("00"));
        }
    }

    public void UpdateCyclesAndFreshnessDisplay()
    {
        // show/hide cycle bars and freshness
        if (!cyclesLeftBars.Empty() || !freshnessTexts.Empty())
        {
            cyclesLeftBars.Each(x =>
            {
                // Subtracting 48 turns the name's final character into a digit, e.g.
                // "CyclesLeftBar2" gives 2. Only the last character is read, so bar names must end
                // in a single digit.
                int barIndex = x.gameObject.name.ToCharArray().Last() - 48;
                // The bar whose index equals CyclesUntilReady shrinks by the fractional part of
                // BBCmdIndex once cycles have run this turn. For example, 4.25 gives a height of
                // 45 × 0.75 = 33.75, while the other bars stay at 45. Bars with an index above
                // CyclesUntilReady are hidden.
                float currentLag = barIndex == Model.CyclesUntilReady && Model.CyclesDoneThisTurn != 0
                    ? Blackboard.BBCmdIndex % 1f
                    : 0f;
                x.rectTransform.sizeDelta = x.rectTransform.sizeDelta.WithY(45 * (1 - currentLag));
                x.gameObject.SetActive(Model.CyclesUntilReady >= barIndex);
            });

            if (Model.CookDef.MaxFreshness > 0)
                freshnessTexts.Each(x =>
                {
                    x.gameObject.SetActive(Model.Freshness > 0);
                x.text = Model.Freshness.ToString();
                // Labels are hidden at zero freshness. Colour blends from the min to the max
                // freshness colour by the fraction left, e.g. 3 of 6 gives the halfway colour.
                // Labels named "Shadow" keep their own colour.
                if (!x.name.Contains("Shadow")) x.color = Color.Lerp(Settings.FreshnessMinColor, Settings.FreshnessMaxColor, Model.Freshness/(float) Model.CookDef.MaxFreshness);});
        }
    }

    public bool ActiveInHierarchy() {
        return gameObject.activeInHierarchy;
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }

    public Transform TransformForTilePosition() {
        return transform;
    }

    public RawImage[] GetRawImagesForIcon() {
        return GetComponentsInChildren<RawImage>();
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
}
