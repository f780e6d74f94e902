/*
 * Abstract base for scene logic objects that receive input through InputBase. The object that last
 * ran Start is kept as a shared static instance. Disabling the object calls Release, which unloads
 * unused assets.
 */
using UnityEngine;
using GameKit;
using GameKit.Base;
using GameKit.Net;
using GameKit.IO;
using GameKit.Controller;
using UnityEngine.EventSystems;

public abstract class GameLogic : InputBase {

    protected static GameLogic m_sharedInstance = null;

    protected GameLogic() { }

    /// <summary>
    /// Returns the shared instance only when its type is exactly T, not a subclass of T. Otherwise
    /// it returns null, which includes the time before any instance has run Start.
    /// </summary>
    public static T Instance<T>() where T : GameLogic {
        if (m_sharedInstance != null && m_sharedInstance.GetType() == typeof(T)) {
            return m_sharedInstance as T;
        }

        return default(T);
    }

    protected virtual void Start() {
        m_sharedInstance = this;
    }

    void OnDisable() {
        this.Release();
    }

    public virtual void Release() {
        Debugger.Log("[Release] " + this.GetType());
        ResourceManager.UnloadUnusedAssets();
    }

    public virtual void AnalyseBuffer(short msgType, NetMessage msg) { 
        Debugger.LogWarningFormat("Unknown msg tpye {0}", msgType);
    }

    protected bool IsPointerUI() {
        return EventSystem.current.IsPointerOverGameObject();
    }
}
