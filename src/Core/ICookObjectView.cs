/*
 * Declares what the model needs from a cook object's visuals: a position for a held child,
 * visibility, display refreshes from model state, icon images, and access to its transform and
 * game object.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.UI;
using GameCore.Commands;
using GameCore.Models;
using GameCore.Models.PowerBar;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Core
{
    public interface ICookObjectView
    {
        Vector3 PositionForChild();
        void Hide();
        void Show();
        void UpdateFromModel();
        void UpdateBatteryDisplay();
        void UpdateBotNumber(int index);
        void UpdateCyclesAndFreshnessDisplay();
        bool ActiveInHierarchy();
        void DestroyView();
        Transform TransformForTilePosition();
        RawImage[] GetRawImagesForIcon();
        GameObject GetGameObject();
    }        
}
