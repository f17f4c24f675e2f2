/*
 * Keyboard and mouse navigation for a grid of cells whose border images are added to borders by
 * subclasses. Each Update sets hoverIndex from mouse hover or from arrow/WASD input, wrapping
 * across rows and columns and skipping indices that HoverIndexValid rejects. It then recolors
 * every border and calls OnSelection on a click, Enter or Select. Subclasses supply the cells and
 * the selection action, and may narrow which indices are valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.Input;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Models
{
    public abstract class GridSelection : GameModel
    {
        /// <summary>
        /// Index into borders of the highlighted cell; -1 means none, which blocks selection.
        /// </summary>
        protected int hoverIndex;
        /// <summary>
        /// One border per cell in grid order; its count is the cell count used for rows and
        /// validity.
        /// </summary>
        protected List<Image> borders = new List<Image>();

        private int cellsPerRow;

        protected GridSelection() : base(true)
        {
        }

        protected abstract void OnSelection(int index);

        protected override void Init()
        {
            base.Init();
            // Row width comes from the layout's constraint count, so index i sits at row i /
            // cellsPerRow and column i % cellsPerRow.
            cellsPerRow = View.GetComponent<GridLayoutGroup>().constraintCount;
            hoverIndex = 0;
        }

        protected override void Update()
        {
            base.Update();

            var changedIndex = false;
            for (var c = 0; c < borders.Count; c++)
            {
                // The mouse changes the highlight only on frames it moved, so a still pointer does
                // not undo keyboard navigation.
                if (MouseInput.MouseMovedThisFrame && borders[c].gameObject.IsMouseOverThis())
                {
                    hoverIndex = c;
                    changedIndex = true;
                    break;
                }
            }

            // Moving the mouse off every cell clears the highlight.
            if (MouseInput.MouseMovedThisFrame && !changedIndex)
                hoverIndex = -1;

            if (input.GetButtonDown(RewiredAction.Right) || input.GetButtonDown(RewiredAction.D))
            {
                // Only one direction acts per frame, checked in the order right, left, down, up.
                ComputeHoverIndex(1, 0);
            }
            else if (input.GetButtonDown(RewiredAction.Left) || input.GetButtonDown(RewiredAction.A))
            {
                ComputeHoverIndex(-1, 0);
            }
            else if (input.GetButtonDown(RewiredAction.Down) || input.GetButtonDown(RewiredAction.S))
            {
                // The grid fills rows from the top, so Down is a row delta of +1 and Up of -1.
                ComputeHoverIndex(0, 1);
            }
            else if (input.GetButtonDown(RewiredAction.Up) || input.GetButtonDown(RewiredAction.W))
            {
                ComputeHoverIndex(0, -1);
            }

            // Every border is repainted each frame from the current hoverIndex.
            for (var i = 0; i < borders.Count; i++)
            {
                borders[i].color = BorderColor(i);
            }

            // With no cell highlighted, selection input is ignored.
            if (hoverIndex < 0)
                return;

            if ((input.GetButtonDown(RewiredAction.MouseLeft) || input.GetButtonDown(RewiredAction.Enter)) || input.GetButtonDown(RewiredAction.Select))
                OnSelection(hoverIndex);
        }

        private void ComputeHoverIndex(int colDelta, int rowDelta)
        {
            // One row more than the full rows is counted; indices past the end fail
            // HoverIndexValid and are skipped, so 10 cells with 4 per row give 3 rows.
            var totalRows = borders.Count / cellsPerRow + 1;
            var curRow = hoverIndex / cellsPerRow;
            // From hoverIndex -1, C# integer division and remainder give row 0 and column -1, so
            // Right lands on index 0.
            var curCol = hoverIndex % cellsPerRow;
            var start = hoverIndex;
            var attempts = 0;
            // Steps repeat in the same direction, wrapping at the edges, until an index is valid:
            // with 10 cells and 4 per row, Right from 9 tries 10 and 11 then wraps to 8, and Down
            // from 6 tries 10 then wraps to 2. After 100 attempts the loop ends on the last index
            // computed.
            do
            {
                curCol = (curCol + colDelta + cellsPerRow) % cellsPerRow;
                curRow = (curRow + rowDelta + totalRows) % totalRows;
                hoverIndex = curRow * cellsPerRow + curCol;
                attempts++;
            }
            while (!HoverIndexValid() && attempts < 100);
        }

        protected virtual bool HoverIndexValid()
        {
            return hoverIndex >= 0 && hoverIndex < borders.Count;
        }

        protected virtual Color BorderColor(int i)
        {
            return i == hoverIndex ? GameModel.Settings.LevelAndSaveSelectionSettings.LevelActiveBorderColor : GameModel.Settings.LevelAndSaveSelectionSettings.LevelDefaultBorderColor;
        }

        protected override void Destroy()
        {
            base.Destroy();
            // On teardown every child of the view is destroyed except those whose LayoutElement is
            // set to ignore layout.
            View.transform.Children().Where(x => x.GetComponent<LayoutElement>() == null || !x.GetComponent<LayoutElement>().ignoreLayout).Each(x => UnityEngine.Object.Destroy(x.gameObject));
        }
    }
}
