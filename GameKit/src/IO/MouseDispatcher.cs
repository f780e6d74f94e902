/*
 * Each frame, polls the supported mouse buttons and sends the single registered delegate bitmasks
 * of the buttons pressed, released and held, plus any scroll.
 */
using UnityEngine;
using GameKit.Base;

namespace GameKit.IO
{
	public class MouseDispatcher : Singleton<MouseDispatcher>
	{
		private int supportMouseBtn = 0;
		public bool[] enableMouseButton = new bool[]{true,false,false};
		private MouseDelegate _delegate;
		/// <summary>
		/// Only buttons flagged in enableMouseButton at registration become supported, e.g.
		/// {true,false,true} gives mask 5. Bits are only ever added, never cleared, so later flag
		/// changes count only at the next registration.
		/// </summary>
		public void registerMouseDelegate(MouseDelegate d){
			_delegate = d;
			Debugger.Log("Register Mouse Success!");
			for(int i=0;i<3;i++){
				if(enableMouseButton[i]){
					supportMouseBtn |= 1<<i;
				}
			}
		}

		bool IsSupportButton(int i){
			return (supportMouseBtn & (1<<i)) != 0;
		}
		
		/// <summary>
		/// Down, up and held checks run in that order, so the delegate gets a press before the held
		/// call in the same frame.
		/// </summary>
		void Update () {
			//left down
			int buttonStats = 0;
			for(int i=0;i<3;i++){
				if(IsSupportButton(i) && Input.GetMouseButtonDown(i)){
					buttonStats |= 1<<i;
				}
			}
			if(buttonStats != 0){
				if(_delegate != null){
					_delegate.OnMouseButtonDown(buttonStats,Input.mousePosition);
				}else{
					Debugger.Log("Forget to register the MouseDelegate");
				}
			}

			//left up
			buttonStats = 0;
			for(int i=0;i<3;i++){
				if(IsSupportButton(i) && Input.GetMouseButtonUp(i)){
					buttonStats |= 1<<i;
				}
			}
			if(buttonStats != 0 && _delegate != null){
				_delegate.OnMouseButtonUp(buttonStats,Input.mousePosition);
			}
			//left button
			buttonStats = 0;
			for(int i=0;i<3;i++){
				if(IsSupportButton(i) && Input.GetMouseButton(i)){
					buttonStats |= 1<<i;
				}
			}
			if(buttonStats != 0 && _delegate != null){
				_delegate.OnMouseButton(buttonStats,Input.mousePosition);
			}
			
			float moveDelta = Input.GetAxis ("Mouse ScrollWheel");
			if(moveDelta != 0 && _delegate !=null){
				_delegate.OnMouseScrollWheel(moveDelta,Input.mousePosition);
			}
		}
	}
}
