/*
 * Turns raw mouse or touch events into gestures for an InputController. Awake picks touch on
 * iPhone and Android and mouse elsewhere, and SetInputController registers this object with the
 * matching dispatcher. Each handler then forwards down and up events, and sorts the rest into
 * click, flip, move or stay by the time since the press and the squared pixel distance. Mouse and
 * single touch share lastDownTime but track positions separately.
 */
using UnityEngine;
using GameKit.Base;
using GameKit.Controller;

namespace GameKit.IO
{
	public class InputBase : MonoBehaviour,MouseDelegate,TouchDelegate {
		InputController inputController;
		
		/// <summary>
		/// Units are seconds and squared pixels: releases within ClickDelta of the press become
		/// clicks or flips, and movement under SqrMovePixel, about 3.2 pixels, counts as staying.
		/// </summary>
		public static float ClickDelta = 0.2f;
		public static float MoveDelta = 0.01f;
		public static float SqrMovePixel = 10;

		int currentMouseBtn;
		bool enableMouse = true;
		
		Vector3 lastPosition;
		Vector2 lastPoint;
		float lastDownTime;
		protected virtual void Awake () {  
			switch (Application.platform) 
			{ 
			case RuntimePlatform.IPhonePlayer: 
			case RuntimePlatform.Android:
				enableMouse = false;
				break;
			default:
				enableMouse = true;
				break;
			} 
		}
		/// <summary>
		/// enableMouse, set in Awake, picks the dispatcher; passing null disables that dispatcher
		/// instead of registering.
		/// </summary>
		public void SetInputController(InputController ic){
			inputController = ic;
			if(enableMouse){
				if(inputController != null && MouseDispatcher.Instance !=null){
					MouseDispatcher.Instance.registerMouseDelegate(this);
					MouseDispatcher.Instance.enabled = true;
				}else{
					MouseDispatcher.Instance.enabled = false;
				}
			}else{
				if(inputController != null && TouchDispatcher.Instance !=null){
					TouchDispatcher.Instance.registerTouchDelegate(this);
					TouchDispatcher.Instance.enabled = true;
				}else{
					TouchDispatcher.Instance.enabled = false;
				}
			}
		}
		/// <summary>
		/// Bitwise test against the dispatcher's button mask, where 1 is the left button and 2 the
		/// right.
		/// </summary>
		protected bool IsMouseButton(int btn){
			return (currentMouseBtn & btn) != 0;
		}
		
		#region MouseDelegate
		public virtual void OnMouseButtonDown( int button,Vector3 MousePosition ){
			if(inputController == null)	return;

			currentMouseBtn = button;
			lastPosition = MousePosition;
			inputController.OnDown(MousePosition);

			lastDownTime = Time.realtimeSinceStartup;
		}
		public virtual void OnMouseButtonUp( int button,Vector3 MousePosition ){
			if(inputController == null)	return;
			
			currentMouseBtn = button;
			inputController.OnUp(MousePosition);
			//计算拖动距离
			if (Time.realtimeSinceStartup - lastDownTime > ClickDelta) {
				lastDownTime = 0;
			}else{
				float pixel = (MousePosition - lastPosition).sqrMagnitude;
				if(pixel > SqrMovePixel){
					inputController.OnFlip(MousePosition,MousePosition - lastPosition,pixel);
				}else{
					inputController.OnClick(MousePosition);
				}
			}
			lastPosition = MousePosition;
		}
		
		/// <summary>
		/// 鼠标移动
		/// </summary>
		/// <param name="button">Button.</param>
		public virtual void OnMouseButton( int button,Vector3 MousePosition ){
			if(inputController == null)	return;
			
			currentMouseBtn = button;
			
			// Moves are reported only after MoveDelta has passed since the press. lastPosition
			// advances only when a move fires, so small drifts add up until they pass
			// SqrMovePixel.
			if (Time.realtimeSinceStartup - lastDownTime > MoveDelta) {
				float pixel = (MousePosition - lastPosition).sqrMagnitude;
				if(pixel > SqrMovePixel){
					inputController.OnMove(MousePosition,MousePosition - lastPosition,pixel);
					lastPosition = MousePosition;
				}else{
					inputController.OnStay(MousePosition);
				}
			}
		}
		
		public virtual void OnMouseScrollWheel( float distance,Vector3 MousePosition ){
			if(inputController == null)	return;
			
			inputController.OnZoom(distance);
		}
		#endregion
		
		#region TouchDelegate implementation
		public virtual void OnTouchBegan(Touch touch)
		{
			if(inputController == null)	return;
			
			lastPoint = touch.position;
			inputController.OnDown(touch.position);
			lastDownTime = Time.realtimeSinceStartup;
		}
		
		public virtual void OnTouchMoved(Touch touch)
		{
			if(inputController == null)	return;
			
			// Touch moves wait for ClickDelta, not MoveDelta, so a quick swipe that ends within
			// ClickDelta reaches OnTouchEnded as a flip measured from the press point.
			if (Time.realtimeSinceStartup - lastDownTime > ClickDelta) {
				float pixel = (touch.position - lastPoint).sqrMagnitude;
				if(pixel > SqrMovePixel){
					inputController.OnMove(touch.position,touch.position - lastPoint,pixel);
					lastPoint = touch.position;
				}else{
					inputController.OnStay(touch.position);
				}
			}
		}
		
		public virtual void OnTouchStationary(Touch touch)
		{
			if(inputController == null)	return;
			
			if (Time.realtimeSinceStartup - lastDownTime > ClickDelta) {
				inputController.OnStay(touch.position);
			}
		}
		
		public virtual void OnTouchEnded(Touch touch)
		{
			if(inputController == null)	return;
			
			inputController.OnUp(touch.position);
			//计算拖动距离
			if (Time.realtimeSinceStartup - lastDownTime > ClickDelta) {
				lastDownTime = 0;
			}else{
				float pixel = (touch.position - lastPoint).sqrMagnitude;
				if(pixel > SqrMovePixel){
					inputController.OnFlip(touch.position,touch.position - lastPoint,pixel);
				}else{
					inputController.OnClick(touch.position);
				}
			}
			lastPoint = touch.position;
		}
		
		/// <summary>
		/// Canceled touches only log a warning; subclasses must override this to react.
		/// </summary>
		public virtual void OnTouchCanceled(Touch touch)
		{
			Debugger.LogWarning(name + " has to override OnTouchCanceled.");
		}
		
		public virtual void OnMutiTouchBegin(Touch[] touchs)
		{
		}
		
		public virtual void OnMutiTouchMoved(Touch[] touchs)
		{
		}
		
		public virtual void OnMutiTouchStationary(Touch[] touchs)
		{
		}
		
		public virtual void OnMutiTouchEnded(Touch[] touchs)
		{
		}
		#endregion
		
		#region AndroidDelegate implementation
		/// <summary>
		/// Called by TouchDispatcher when Escape is pressed; by default it quits the application.
		/// </summary>
		public virtual void OnAndroidExit()
		{
			Application.Quit();
		}
		#endregion
	}
}
