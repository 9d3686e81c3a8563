namespace vdShader
{
    /// <summary>
    /// The lists several renderers of one OpenGL context share: a renderer given one records
    /// and replays its items in these instead of its own.
    /// </summary>
    interface IvdOpenGLShared
    {
        glListItems ListItems { get; }
    }
}
