/*
 * Event type with no data; subscribers react to its type alone.
 */
using Redbus.Events;

namespace GameCore.Events
{
    public class SceneChangeEvent : EventBase
    {
    }
}
