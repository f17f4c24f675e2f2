/*
 * Runs the GIF exporter. The custom-export flag is set before the base Enter schedules activation,
 * and it is true only when the state is reached through the gifCustomExport transition.
 */
using GameCore.BigIcons;
using GameCore.Events;
using GameCore.Models;
using UnityEngine;

namespace GameCore.FSM
{
    public class GameStateGifExport : SingleModelGameState<GifExporter>
    {
        public const string GifCustomExport = "gifCustomExport";
        
        public GameStateGifExport() : base(new GifExporter(), false)
        {
        }

        public override void Enter(string transition)
        {
            innerModel.CustomExport = transition == GifCustomExport;
            base.Enter(transition);
        }
    }
}
