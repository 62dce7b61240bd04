// Stand-in for DOTween's transform shortcuts, applied at once instead of tweened (the plugin is not available here).
using UnityEngine;

namespace DG.Tweening
{
    public enum AxisConstraint
    {
        None,
        X,
        Y,
        Z,
        W
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Sets the rotation at once and ignores duration, whereas DOTween animates it over
        /// duration and returns a tween.
        /// </summary>
        public static void DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var direction = towards - target.position;
            if (axisConstraint == AxisConstraint.Y)
            {
                direction.y = 0f;
            }
            if (direction != Vector3.zero)
            {
                target.rotation = Quaternion.LookRotation(direction, up ?? Vector3.up);
            }
        }

        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            target.localEulerAngles = endValue;
        }
    }
}
