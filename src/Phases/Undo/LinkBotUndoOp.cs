/*
 * Records one change to a link between two programmable entities: cancelling the link, or flipping
 * or rotating how the target applies it. Redo performs the change named by linkOp and Undo
 * performs its inverse. Undo of a cancel relinks, a rotation is undone by rotating the other way,
 * and a flip is undone by the same flip, since toggling twice restores the flag. Each flip or
 * rotate helper adjusts the target's LinkInfo and then sets the target's LinkedTo to the source.
 */
using System;
using GameCore.Commands;
using GameCore.Extensions;
using GameCore.Menu;
using UnityEngine;

namespace GameCore.Phases.Undo
{
    public class LinkBotUndoOp : UndoOp
    {
        readonly CookEntity linkSource;
        readonly CookEntity linkTarget;
        public readonly ExtraActionMenu linkOp;

        public LinkBotUndoOp(CookEntity linkSource, CookEntity linkTarget, ExtraActionMenu linkOp)
        {
            // A menu value whose name lacks the LinkBot prefix only logs an error; the op is still
            // built.
            if (!linkOp.ToString().StartsWith("LinkBot"))
                Debug.LogError($"Invalid link op: {linkOp}");
            this.linkSource = linkSource;
            this.linkTarget = linkTarget;
            this.linkOp = linkOp;
        }

        public override void Undo()
        {
            // inverted
            switch (linkOp)
            {
                // Cases are inverted relative to Redo: cancel relinks, and each rotation turns the
                // opposite way.
                case ExtraActionMenu.LinkBotProgramCancel:
                    Link();
                    break;
                // Flips toggle a flag, so the same call serves both Undo and Redo.
                case ExtraActionMenu.LinkBotProgramFlipUpDown:
                    FlipUpDown();
                    break;
                case ExtraActionMenu.LinkBotProgramFlipLeftRight:
                    FlipLeftRight();
                    break;
                case ExtraActionMenu.LinkBotProgramRotateClockwise:
                    RotateCounterclockwise();
                    break;
                case ExtraActionMenu.LinkBotProgramRotateCounterClockwise:
                    RotateClockwise();
                    break;
                // Any value not listed in the cases, LinkBotProgram among them, only logs an error
                // and changes nothing.
                default:
                    Debug.LogError($"Undo - unhandled link op type: {linkOp}");
                    break;
            }
        }

        public override void Redo(int index, int total)
        {
            switch (linkOp) 
            {
                case ExtraActionMenu.LinkBotProgramCancel:
                    Unlink();
                    break;
                case ExtraActionMenu.LinkBotProgramFlipUpDown:
                    FlipUpDown();
                    break;
                case ExtraActionMenu.LinkBotProgramFlipLeftRight:
                    FlipLeftRight();
                    break;
                case ExtraActionMenu.LinkBotProgramRotateClockwise:
                    RotateClockwise();
                    break;
                case ExtraActionMenu.LinkBotProgramRotateCounterClockwise:
                    RotateCounterclockwise();
                    break;
                default:
                    Debug.LogError($"Redo - unhandled link op type: {linkOp}");
                    break;
            }
        }

        public override string ToString()
        {
            return UndoLoc(LocKey());
        }

        string LocKey()
        {
            if (linkOp == ExtraActionMenu.LinkBotProgramCancel)
                return "BotProgramLinkCancel";
            if (linkOp == ExtraActionMenu.LinkBotProgramFlipUpDown)
                return "BotLinkFlipUpDown";
            if (linkOp == ExtraActionMenu.LinkBotProgramFlipLeftRight)
                return "BotLinkFlipLeftRight";
            if (linkOp == ExtraActionMenu.LinkBotProgramRotateClockwise)
                return "BotLinkRotateRight";
            if (linkOp == ExtraActionMenu.LinkBotProgramRotateCounterClockwise)
                return "BotLinkRotateLeft";
            if (linkOp == ExtraActionMenu.LinkBotProgram)
                return "BotProgramLink";
            return $"TODO {linkOp}";
        }
        
        void Link()
        {
            linkTarget.LinkedTo = linkSource;
        }

        void Unlink()
        {
            linkTarget.LinkedTo = null;
        }

        void RotateClockwise()
        {
            // Rotates the stored link rotation one step and then re-applies the link to the
            // source.
            linkTarget.LinkInfo.Rotation = linkTarget.LinkInfo.Rotation.RotateRight();
            Link();
        }

        void RotateCounterclockwise()
        {
            linkTarget.LinkInfo.Rotation = linkTarget.LinkInfo.Rotation.RotateLeft();
            Link();
        }

        void FlipUpDown()
        {
            // Toggles the flag, so applying this twice returns it to its first value.
            linkTarget.LinkInfo.FlipUpDown = !linkTarget.LinkInfo.FlipUpDown;
            Link();
        }

        void FlipLeftRight()
        {
            linkTarget.LinkInfo.FlipLeftRight = !linkTarget.LinkInfo.FlipLeftRight;
            Link();
        }

        /// <summary>
        /// Never merges, so each link adjustment is its own entry.
        /// </summary>
        public override bool CanCoalesce(UndoOp other)
        {
            return false;
        }
    }
}
