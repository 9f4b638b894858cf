/*
 * Camera blend choices: default, inherit, or copy from the scene camera.
 */
namespace Rules
{
    public enum CameraBlendMode
    {                       
        DEFAULT,
        INHERIT,
        COPY_FROM_SCENE_CAMERA,
    }
}
