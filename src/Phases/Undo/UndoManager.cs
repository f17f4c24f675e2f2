/*
 * Keeps the undo history as a list, with index counting how many entries are currently applied;
 * entries at or after index can be redone. RecordAndPerform drops any redo tail, runs the new op's
 * Redo, then appends the op or merges it into the last entry. PerformUndo and PerformRedo move
 * index by one and call that entry's Undo or Redo. Every change sets dirty, and the next Update
 * rebuilds the windowed list to show a slice around index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Models;
using TMPro;
using GameCore.Extensions;
using UnityEngine;
using UnityEngine.UI;
using CookGame.Scripts.Misc;

namespace GameCore.Phases.Undo
{
    public class UndoManager : WindowedGameModel
    {
        /// <summary>
        /// Set by the most recently constructed manager; the static RecordAndPerform goes through
        /// it.
        /// </summary>
        public static UndoManager Instance;

        private readonly List<UndoOp> operations = new List<UndoOp>();

        bool dirty;
        /// <summary>
        /// Ranges from 0 to operations.Count; entries below it are applied.
        /// </summary>
        int index;

        protected override string GetViewMarkerTag()
        {
            return "UndoManager";
        }

        public UndoManager()
            : base()
        {
            Instance = this;
            dirty = true;
        }

        public static void RecordAndPerform(UndoOp operation)
        {
            // The op is performed before the merge, so a merged op has still run its own Redo.
            Instance.InternalRecordAndPerform(operation);
            Instance.AddOperationWithCoalescing(operation);
            Instance.dirty = true;
        }

        void InternalRecordAndPerform(UndoOp operation)
        {
            // Truncates the redo tail, e.g. with 5 entries and index 3 the last 2 are removed.
            operations.RemoveRange(index, operations.Count - index);
            operation.Redo(index, operations.Count);
        }

        void AddOperationWithCoalescing<T>(T operation)
            where T : UndoOp
        {
            // The new op is offered to the last entry, not to the entry at index, which is the
            // same after truncation.
            if (!operations.Empty() && operations.Last().CanCoalesce(operation))
            {
                bool removeOperation = operations.Last().Coalesce(operation);
                if (removeOperation)
                {
                    operations.RemoveAt(operations.Count - 1);
                    // A merge that cancels out removes the entry and its applied slot, e.g. cursor
                    // moves -1 then +1.
                    index--;
                }
            }
            else
            {
                operations.Add(operation);
                index++;
            }
        }
        
        public void PerformRedo()
        {
            if (index < operations.Count)
            {
                operations[index].Redo(index, operations.Count);
                index++;
                dirty = true;
            }
        }

        public void PerformUndo(bool eraseIfLast = false)
        {
            if (index > 0)
            {
                index--;
                operations[index].Undo();
                // With eraseIfLast, the undone op is discarded only when it was the final entry,
                // so it can't be redone.
                if (eraseIfLast && index == operations.Count() - 1)
                    operations.RemoveAt(index);
                dirty = true;
            }
        }

        public void ClearAll()
        {
            operations.Clear();
            index = 0;
            dirty = true;
        }

        protected override void Update()
        {
            base.Update();
            if (dirty)
            {
                dirty = false;

                // Adds list items until there are min(Count, MaxUndoEntriesInList) after the
                // window decorations; surplus items are only hidden below.
                while (View.transform.childCount - windowDecorationsCount < Math.Min(operations.Count, GameModel.Settings.MaxUndoEntriesInList))
                {
                    UnityEngine.Object.Instantiate(GameModel.Settings.UndoEntryListPrefab, View.transform);
                }

                // calculate our min/max indices to display undo items
                int halfTotal = GameModel.Settings.MaxUndoEntriesInList / 2;
                int topHalf = halfTotal;
                int bottomHalf = GameModel.Settings.MaxUndoEntriesInList - halfTotal;
                int minIndex = index - bottomHalf;
                int maxIndex = index + topHalf;

                if (maxIndex - minIndex > operations.Count || minIndex < 0 || maxIndex > operations.Count)
                {
                    // the display is at the top of indexing
                    if (minIndex < 0)
                    {
                        maxIndex = Mathf.Min(GameModel.Settings.MaxUndoEntriesInList, operations.Count);
                        minIndex = 0;
                    }
                    else if (maxIndex >= operations.Count)
                    {
                        maxIndex = operations.Count;
                        minIndex = Mathf.Max(0, operations.Count - GameModel.Settings.MaxUndoEntriesInList);
                    }
                    else
                    {
                        int diff = maxIndex - minIndex - operations.Count;
                        int topDiff = diff / 2;
                        int botDiff = diff - topDiff;
                        maxIndex -= topDiff;
                        minIndex += botDiff;
                    }
                }

                // Fills from the newest shown entry down; child slots are offset past the
                // decorations and labels count from 1 with two digits. Applied entries get the
                // active color.
                for (int i = maxIndex - 1; i >= minIndex; --i)
                {
                    var txt = View.transform.GetChild(i + windowDecorationsCount - minIndex).GetComponentInChildren<TextMeshProUGUI>(true);
                    txt.text = $"{i + 1:00}: {operations[i]}";
                    txt.color = i < index ? GameModel.Settings.UndoActiveColor : GameModel.Settings.UndoInactiveColor;
                }

                // Hides list items beyond the number of entries shown.
                View.transform.Children().Skip(windowDecorationsCount).EachWithIndex((x, i) => x.gameObject.SetActive(i < maxIndex - minIndex));
            }
        }
    }
}
