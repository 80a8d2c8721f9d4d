/*
 * Stand-in for GameFramework.UI's interfaces and UnityGameFramework.Runtime's UIForm, UIFormLogic
 * and UI group helper base. UIForm carries a form instance's identity; UIFormLogic is the base of
 * the project's forms, whose protected internal hooks the UI component calls through the lifecycle.
 */
using GameFramework;
using GameFramework.UI;
using UnityEngine;

namespace GameFramework.UI
{
    public interface IUIGroup
    {
        bool HasUIForm(string uiFormAssetName);
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class UIGroupHelperBase : MonoBehaviour
    {
        public abstract void SetDepth(int depth);
    }

    public sealed class UIForm : MonoBehaviour
    {
        public int SerialId { get; private set; }
        public string UIFormAssetName { get; private set; }
        public IUIGroup UIGroup { get; private set; }
        public int DepthInUIGroup { get; private set; }
        public bool PauseCoveredUIForm { get; private set; }
        public UIFormLogic Logic { get; private set; }

        internal void OnInit(int serialId, string uiFormAssetName, IUIGroup uiGroup, bool pauseCoveredUIForm, bool isNewInstance, object userData)
        {
            SerialId = serialId;
            UIFormAssetName = uiFormAssetName;
            UIGroup = uiGroup;
            DepthInUIGroup = 0;
            PauseCoveredUIForm = pauseCoveredUIForm;
            if (!isNewInstance)
            {
                return;
            }

            Logic = GetComponent<UIFormLogic>();
            if (Logic == null)
            {
                throw new GameFrameworkException(Utility.Text.Format("UI form '{0}' can not get UI form logic.", uiFormAssetName));
            }

            // An exception thrown by a logic hook here, and in the other hooks below, reaches the
            // caller of this stub, whereas UnityGameFramework's UIForm catches it around each hook
            // call and logs an error instead.
            Logic.OnInit(userData);
        }

        internal void OnRecycle()
        {
            Logic.OnRecycle();
            SerialId = 0;
            DepthInUIGroup = 0;
        }

        internal void OnOpen(object userData) => Logic.OnOpen(userData);
        internal void OnClose(bool isShutdown, object userData) => Logic.OnClose(isShutdown, userData);
        internal void OnPause() => Logic.OnPause();
        internal void OnResume() => Logic.OnResume();
        internal void OnUpdate(float elapseSeconds, float realElapseSeconds) => Logic.OnUpdate(elapseSeconds, realElapseSeconds);

        internal void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            DepthInUIGroup = depthInUIGroup;
            Logic.OnDepthChanged(uiGroupDepth, depthInUIGroup);
        }
    }

    public abstract class UIFormLogic : MonoBehaviour
    {
        public bool Available { get; private set; }

        public Transform CachedTransform { get; private set; }

        protected internal virtual void OnInit(object userData)
        {
            CachedTransform = transform;
        }

        protected internal virtual void OnRecycle()
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
            Available = true;
            gameObject.SetActive(true);
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
            gameObject.SetActive(false);
            Available = false;
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
        }
    }
}
