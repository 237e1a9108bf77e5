// Stand-in wiring: steps the animators, audio sources and video players once a frame, after the
// tweens, and clears their registries (and the screen settings) when the frame loop is reset.
using UnityEngine.Video;

namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void OnComponentStep(float deltaTime)
        {
            Animator.StepAll(deltaTime);
            AudioSource.StepAll(deltaTime);
            VideoPlayer.StepAll(deltaTime);
        }

        static partial void OnComponentReset()
        {
            Animator.ResetAll();
            AudioSource.ResetAll();
            VideoPlayer.ResetAll();
            BoxCollider2D.ResetAll();
            Camera.ResetAll();
            Screen.ResetAll();
            QualitySettings.ResetAll();
        }
    }
}
