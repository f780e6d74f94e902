/*
 * Contract for a controller that turns pointer input into gestures (press, release, click,
 * drag-move, flick after release, hover and zoom) on top of IController.
 */
using UnityEngine;

namespace GameKit.Controller
{
	public interface InputController : IController
	{

        //点击一下，决定是move操作还是click操作
        void OnDown(Vector3 point);
        //点击一下后不抬起再有移动则说明是要移动
        void OnUp(Vector3 point);

        //点击操作，旋转
        void OnClick(Vector3 point);

        //抬起后的movement,快速滑动移动
        void OnFlip(Vector3 point, Vector3 direction, float distance);

        //按下移动，缓慢移动
        void OnMove(Vector3 point,Vector3 direction, float distance);

        //悬停
        void OnStay(Vector3 point);

        //缩放操作
        void OnZoom(float distance);
	}
}
