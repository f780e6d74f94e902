/*
 * Option enums: a loading style, plus linear or damping choices kept separately for general and 2D
 * smoothing.
 */
using UnityEngine;

namespace GameKit.Base
{
    /// <summary>
    /// 加载方式
    /// </summary>
    public enum LoadingStyle
    {
        Immediately,
        LoadingProgress
    }

    public enum SmoothMode
    {
        Linear,
        Damping
    }

    public enum SmoothMode2D
    {
        Linear,
        Damping
    }
}
