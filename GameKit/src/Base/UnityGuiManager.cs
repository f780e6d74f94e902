/*
 * Builds a UI rig and manages the panels on it. Init must run first to create a UI camera that
 * carries the event system, plus two scaled canvases. After that, panels are loaded from UI/ by
 * name, spawned from the object pool under a canvas, and tracked by prefab name, so reopening one
 * replaces the open instance.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace GameKit.Base
{

	public class UnityGuiManager : Singleton<UnityGuiManager>
	{
		/// <summary>
		/// Keyed by prefab name; only panels opened without a positive auto-recycle time are
		/// entered.
		/// </summary>
		private Dictionary<string,GameObject> panelsDic = new Dictionary<string, GameObject>();
		public Vector2 referenceResolution;
		public float screenMatchWidthOrHeight;
		public Camera uiCamera;
		public EventSystem eventSystem;
		public Canvas mainCanvas;
		public Canvas forwardCanvas;
		public GameObject currentPanel;
		
		/// <summary>
		/// True when any raycaster of the current event system hits something at this screen point,
		/// which tells a tap on UI apart from one on the world.
		/// </summary>
		public static bool IsPointerOverUIObject(Vector2 point){
			//检查触摸点位是否在UI上
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = point;
			var results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);
			return results.Count > 0;
		}
		
		public void Init(Vector2 resolution,float matchWidthOrHeight = 0){
			transform.localPosition = new Vector3(1000,1000,1000);
			referenceResolution = resolution;
			screenMatchWidthOrHeight = matchWidthOrHeight;

			var uiCameraGo = new GameObject ("UI Camera");
			uiCameraGo.transform.SetParent (transform, false);
			uiCamera = uiCameraGo.AddComponent<Camera> ();
			// Depth-only clearing and depth 1 let this camera draw the UI layer over what earlier
			// cameras rendered.
			uiCamera.clearFlags = CameraClearFlags.Depth;
			uiCamera.cullingMask = 1 << LayerMask.NameToLayer ("UI");
			uiCamera.orthographic = true;
			// Half the screen height divided by 100 makes one world unit span 100 pixels; e.g. a
			// screen 1080 high gives 5.4.
			uiCamera.orthographicSize = (Screen.height >> 1) * 0.01f;
			uiCamera.depth = 1;
			
			eventSystem = uiCameraGo.AddComponent<EventSystem>();
			var inputModule = uiCameraGo.AddComponent<StandaloneInputModule>();
			inputModule.forceModuleActive = true;

			var mainCanvasGo = new GameObject ("Main Canvas");
			mainCanvasGo.transform.SetParent (transform, false);
			mainCanvasGo.layer = LayerMask.NameToLayer ("UI");
			mainCanvas = mainCanvasGo.AddComponent<Canvas> ();
			mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			mainCanvas.worldCamera = uiCamera;
			CanvasScaler scaler = mainCanvasGo.AddComponent<CanvasScaler> ();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = resolution;
			scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
			scaler.matchWidthOrHeight = matchWidthOrHeight;
			mainCanvasGo.AddComponent<GraphicRaycaster> ();

			var forwardCanvasGo = new GameObject ("Forward Canvas");
			forwardCanvasGo.transform.SetParent (transform, false);
			forwardCanvasGo.layer = LayerMask.NameToLayer ("UI");
			forwardCanvas = forwardCanvasGo.AddComponent<Canvas> ();
			forwardCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			forwardCanvas.worldCamera = uiCamera;
			// Order 1 draws the forward canvas above the main canvas.
			forwardCanvas.sortingOrder = 1;
			scaler = forwardCanvasGo.AddComponent<CanvasScaler> ();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = resolution;
			scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
			scaler.matchWidthOrHeight = matchWidthOrHeight;
		}
		
		public override void Release ()
		{
			base.Release ();
			foreach(var panel in panelsDic){
				panel.Value.DestroyAll();
			}
			panelsDic.Clear ();
		}

		//将世界坐标下的点 变换为 屏幕像素坐标 赋值给 UGUI RectTransform组件的 AnchoredPosition
		public void ConvertToCanvas(RectTransform panel,Vector3 pos,bool isMainCanvas = true){
			Vector2 localPos;
			var canvasTransform = (isMainCanvas ? mainCanvas.transform : forwardCanvas.transform) as RectTransform;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (canvasTransform,	//父节点	
			                                                        Camera.main.WorldToScreenPoint (pos),	//屏幕点
			                                                        uiCamera,out localPos);	//返回点
			
			//由于ui摄像机的匹配问题，还需要计算y轴缩放比例 （摄像机的创建方式是 高度除以100 所以也是严格匹配的）
			var y_scale = 1f * Screen.height / Screen.width / (referenceResolution.y /referenceResolution.x);
			// Scaling by the canvas scale and by reference size over screen size turns
			// canvas-local units into reference-resolution units.
			panel.anchoredPosition = new Vector2(
				localPos.x * canvasTransform.localScale.x  *referenceResolution.x / Screen.width ,	//点相对与屏幕的 百分比         * 屏幕缩放 = 目标分辨率下画布上的偏移量
				localPos.y * canvasTransform.localScale.y  *referenceResolution.y / Screen.height * y_scale);
		}
		public bool ExistPanel(string panel){
			return panelsDic.ContainsKey (panel);
		}
		/// <summary>
		/// destroy picks DestroyAll over RecycleAll on the stored object; either way the entry
		/// leaves the map, and a missing name only logs a message.
		/// </summary>
		public void ClosePanel(string panel,bool destroy){
			GameObject go = null;
			if(panelsDic.TryGetValue(panel,out go)){
				if(destroy){
					ObjectPoolExtensions.DestroyAll(go);
				}else{
					go.RecycleAll();
				}
				panelsDic.Remove(panel);
			}else{
				Debugger.LogFormat ("没有找到{0},可能已经关闭或者自身并不是由OpenPanel打开",panel);
			}
		}
		public IEnumerator ClosePanelDelay(string panel,bool destroy,float delay){
			yield return new WaitForSeconds (delay);
			ClosePanel (panel, destroy);
		}
		public GameObject OpenPanel(string panel,bool isMainCanvas = true){
			GameObject go = ResourceManager.Load ("UI/"+panel) as GameObject;
			return OpenPanel(go,-1,isMainCanvas);
		}
		public GameObject OpenPanel(string panel,float autoRecycleTime,bool isMainCanvas = true){
			var go = ResourceManager.Load("UI/"+panel) as GameObject;
			// Exactly 0 means use the prefab's animation length: the lengths of all clips in its
			// Animator controller are summed, e.g. 0.5 s and 1.2 s give 1.7 s. Without an
			// Animator, 0 is passed on and the panel is tracked instead.
			if(go != null && autoRecycleTime == 0){
				//获取动画器 计算动画时长
				var animator = go.GetComponent<Animator>();
				if(animator != null){
					float animation_length=0;
					var clips = animator.runtimeAnimatorController.animationClips;
					for(int i = 0,iMax = clips.Length;i < iMax;i++){
						animation_length += clips[i].length;
					}
					return OpenPanel(go,animation_length,isMainCanvas);
				}
			}
			return OpenPanel(go,autoRecycleTime,isMainCanvas);
		}
		/// <summary>
		/// A positive time spawns an untracked panel given AutoRecycle with that delay. Any other
		/// value first recycles a same-named tracked panel, then records the new one. A null prefab
		/// returns null.
		/// </summary>
		GameObject OpenPanel(GameObject prefab,float autoRecycleTime,bool isMainCanvas){
			if(prefab != null){
				ObjectPoolExtensions.CreatePool(prefab);
				GameObject panel;
				if(autoRecycleTime > 0){
					panel = prefab.Spawn(isMainCanvas ? mainCanvas.transform : forwardCanvas.transform);
					panel.AddComponent<AutoRecycle>().delay = autoRecycleTime;
				}else{
					if(ExistPanel(prefab.name)){
						ClosePanel(prefab.name,false);
					}
					panel = prefab.Spawn(isMainCanvas ? mainCanvas.transform : forwardCanvas.transform);
					panelsDic[prefab.name] = prefab;
					if(isMainCanvas)
						currentPanel = panel;
				}
				panel.transform.SetAsLastSibling();
				return panel;
			}
			return null;
		}
		
		/// <summary>
		/// Spawns under any parent without recording the result, so ClosePanel cannot find it;
		/// returns null when nothing loads.
		/// </summary>
		public GameObject CreateUI(string ui,Transform parent){
			var go = ResourceManager.Load ("UI/"+ui) as GameObject;
			if(go !=null){
				ObjectPoolExtensions.CreatePool(go);
				var newGo = go.Spawn(parent);
				newGo.transform.SetAsLastSibling();
				return newGo;
			}
			return null;
		}
	}
}
