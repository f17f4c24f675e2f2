// Stand-in for UnityEngine's Application: Quit asks the host to stop.
namespace UnityEngine
{
    public static class Application
    {
        public static void Quit() => EngineLoop.QuitRequested = true;
    }
}
