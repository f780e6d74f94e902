/*
 * Receiver for touch input: one call per single-touch phase, array versions for multi-touch
 * phases, and a call for the Android back key.
 */
using UnityEngine;

namespace GameKit.IO
{
    public interface TouchDelegate
    {
         void OnTouchBegan(Touch touch);

        void OnTouchMoved(Touch touch);

        void OnTouchStationary(Touch touch);

        void OnTouchEnded(Touch touch);

        void OnTouchCanceled(Touch touch);

        /// <summary>
        /// The multi-touch set has no canceled call.
        /// </summary>
        void OnMutiTouchBegin(Touch[] touchs);
        void OnMutiTouchMoved(Touch[] touchs);
        void OnMutiTouchStationary(Touch[] touchs);
        void OnMutiTouchEnded(Touch[] touchs);
        //back键
        void OnAndroidExit();
    }
}
