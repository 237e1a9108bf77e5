namespace Host
{
    /// <summary>
    /// Builds the board part of the Main scene.
    /// </summary>
    public static class BoardSceneBuilder
    {
        /// <summary>
        /// Creates this part's objects under ctx.Controller and records them in ctx.
        /// </summary>
        public static void Build(SceneContext ctx)
        {
        }

        /// <summary>
        /// Sets this part's references to the other parts, once every part is built.
        /// </summary>
        public static void Wire(SceneContext ctx)
        {
        }
    }
}
