/*
 * Draws a grid of command icons, with one row per programmable bot and one column per upcoming
 * step from the shared command index. Each frame it grows the grid with prefab cells to cover the
 * canvas width for the current bot count. It then sets the scroll position from the fractional
 * part of the index, and fills each cell with that bot's command at that step, wrapping around
 * each bot's program. While the pointer is over the view, it reads the timeline input and logs it.
 */
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Models;
using State.Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameCore.UI
{
    public class TimelineCell
    {
        public RawImage MainImage;
        public RawImage SecondaryImage;
    }
    public class NewTimeline : GameModel
    {
        private Transform holder;
        private ScrollRect scrollRect;
        private GridLayoutGroup gridLayout;
        private EventSystem eventSystem;
        private float axis;
        private int horizontalCapacity;
        private RectTransform canvasRt;
        private ContentSizeFitter holderFitter;
        private RectTransform holderRt;
        private List<TimelineCell> timelineCells = new List<TimelineCell>();

        protected override string GetViewMarkerTag()
        {
            return "NewTimeline";
        }

        protected override void Init()
        {
            base.Init();

            scrollRect = View.transform.Find("NewTimelineScrollRect").GetComponent<ScrollRect>();
            holder = scrollRect.transform.Find("NewTimelineHolder");
            holderRt = holder.GetComponent<RectTransform>();
            holderFitter = holder.GetComponent<ContentSizeFitter>();
            gridLayout = holder.GetComponent<GridLayoutGroup>();
            canvasRt = View.transform.GetComponent<RectTransform>();
            eventSystem = View.transform.GetComponent<EventSystem>();
        }

        private void EnsureCapacity(int numberOfRows)
        {
            // The column count is the canvas width minus 180, divided by the cell width and
            // rounded up, plus one spare. A width of 1000 with cells 100 wide gives ceil(8.2) + 1
            // = 10.
            horizontalCapacity = Mathf.CeilToInt((canvasRt.rect.width - 180) / gridLayout.cellSize.x) + 1;
            int capacity = horizontalCapacity * numberOfRows;
            // New cells are added from the holder's current child count, so the grid only grows.
            // Cells beyond what is needed are blanked in UpdateTimeline.
            int currCount = holder.transform.childCount;
            for (int i = currCount; i < capacity; i++)
            {
                GameObject newTimelineCell = Object.Instantiate(Settings.NewTimelineItemPrefab, holder);
                timelineCells.Add(new TimelineCell { MainImage = newTimelineCell.transform.Find("MainImage").GetComponent<RawImage>(), SecondaryImage = newTimelineCell.transform.Find("SecondaryImage").GetComponent<RawImage>() });
            }
        }

        protected override void Update()
        {
            base.Update();
            if (IsHovering())
            {
                axis = input.GetAxis(Actions.TimelineCmdIndexSelectAxis);
                bool shift = input.GetButtonDown(Actions.ChangeTimelineSelectIndexDelta);
                Debug.LogError($"Axis:{axis}//Shift:{shift}");
            }


            UpdateTimeline();
        }

        private void UpdateTimeline()
        {
            var allBots = Core.CookObjects.OrderedProgrammables().ToList();
            // With no bots nothing is redrawn, so the grid keeps its previous contents.
            if (allBots.Empty()) return;
            int numberOfRows = allBots.Count();
            EnsureCapacity(numberOfRows);
            // For up to five rows the fitter sizes the holder. From six rows on, the fitter is
            // turned off and the height is fixed at 300.
            bool lessThanSix = numberOfRows <= 5;
            holderFitter.enabled = lessThanSix;
            if (!lessThanSix) holderRt.sizeDelta = new Vector2(holderRt.sizeDelta.x, 300);
            gridLayout.constraintCount = numberOfRows;
            float currentIndex = Blackboard.BBCmdIndex;
            int currentIndexFloor = Mathf.FloorToInt(currentIndex);
            // Only the fractional part drives the scroll. An index of 4.25 gives floor 4 and a
            // horizontal scroll of 0.25.
            float currentIndexNorm = currentIndex % 1;
            scrollRect.normalizedPosition = new Vector2(currentIndexNorm, scrollRect.normalizedPosition.y);
            Debug.LogError($"SRNP:{scrollRect.normalizedPosition}");
            for (int x = 0; x < horizontalCapacity; x++)
            {                
                for (int y = 0; y < numberOfRows; y++)
                {
                    // Steps wrap per bot. With index 4, column 3 and a 5-command program, command
                    // 7 % 5 = 2 is shown. A bot with no commands leaves its cells empty.
                    var cmd = allBots[y].Commands.Any() ? allBots[y].SafeCommandAt((currentIndexFloor + x) % allBots[y].CommandCount) : null;
                    // Cells are read column by column. With 3 bots, column 2, row 1 is cell 7.
                    var cell = timelineCells[x * numberOfRows + y];
                    cell.MainImage.enabled = cmd != null;
                    cell.SecondaryImage.enabled = false;
                    if (cmd != null)
                        cell.MainImage.texture = cmd.GetTimelineIcon(Settings.Instance);
                }
            }
            // Cells past this range, left by more bots or a wider canvas before, show nothing.
            for (int i = horizontalCapacity * numberOfRows; i < timelineCells.Count; i++)
                timelineCells[i].MainImage.enabled = false;
        }

        private bool IsHovering()
        {
            // Raycasts all UI under the mouse and reports whether the view's own object was hit. A
            // hit only on one of its children does not count.
            var pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = UnityEngine.Input.mousePosition;

            var raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, raycastResults);
            return raycastResults.Any(x => x.gameObject == View.gameObject);
        }

        protected override void Destroy()
        {
            base.Destroy();
            // Copying the children to an array first lets each cell be destroyed without walking
            // the live child list.
            holder.Children().ToArray().Each(x => Object.Destroy(x.gameObject));
        }
    }
}
