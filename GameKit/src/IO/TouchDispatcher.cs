using UnityEngine;
using GameKit.Base;

namespace GameKit.IO
{
	public class TouchDispatcher : Singleton<TouchDispatcher>
	{
		private TouchDelegate _delegate;
		public void registerTouchDelegate(TouchDelegate d){
			_delegate = d;
			Debugger.Log("Register Touch Success!");
		}
		
		void Update () {
			// With three or more touches, only the count is logged and no touch events are sent.
			if(Input.touchCount > 2){
				Debugger.Log(Input.touchCount);
			}else if(Input.touchCount > 1 && _delegate != null){
				// The phase of the second touch alone chooses the multi-touch event. With no
				// delegate, the single-touch branch below logs the missing registration.
				switch(Input.touches[1].phase){
				case TouchPhase.Began:
					_delegate.OnMutiTouchBegin(Input.touches);
					break;
				case TouchPhase.Moved:
					_delegate.OnMutiTouchMoved(Input.touches);
					break;
				case TouchPhase.Canceled:
					break;
				case TouchPhase.Ended:
					_delegate.OnMutiTouchEnded(Input.touches);
					break;
				case TouchPhase.Stationary:
					_delegate.OnMutiTouchStationary(Input.touches);
					break;
				}	
			}else if(Input.touchCount > 0){
				Touch touch = Input.GetTouch(0);
				if(_delegate != null){
					switch(touch.phase){
					case TouchPhase.Began:
						_delegate.OnTouchBegan(touch);
						break;
					case TouchPhase.Moved:
						_delegate.OnTouchMoved(touch);
						break;
					case TouchPhase.Canceled:
						_delegate.OnTouchCanceled(touch);
						break;
					case TouchPhase.Ended:
						_delegate.OnTouchEnded(touch);
						break;
					case TouchPhase.Stationary:
						_delegate.OnTouchStationary(touch);
						break;
					}
				}else{
					Debugger.Log("Forget to register the TouchDelegate");
					return;
				}
			}
			
			// On Android the Escape key is the back button. This runs once per press, and only with
			// a registered delegate.
			if(Input.GetKeyDown(KeyCode.Escape) && _delegate != null){
				Debugger.Log("Application Quit");
				_delegate.OnAndroidExit();
			}
		}
		
	}
}
