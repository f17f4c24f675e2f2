namespace GameCore.Control
{
    /// <summary>
    /// Marks a model whose state survives a rebuild of the model tree (GameModel's reload-state
    /// hooks).
    /// </summary>
    public interface SavesReloadState
    {
    }
}
