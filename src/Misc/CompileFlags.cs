namespace DefaultNamespace
{
    /// <summary>
    /// Unity's compile symbols as values: this build is neither the editor nor a Switch build.
    /// </summary>
    public static class CompileFlags
    {
        public static readonly bool UNITY_EDITOR = false;
        public static readonly bool UNITY_SWITCH = false;
    }
}
