/*
 * Stand-in for GameFramework.UI's interfaces and UnityGameFramework.Runtime's UIForm, UIFormLogic
 * and UI helpers. UIForm carries a form instance's identity; UIFormLogic is the base of the
 * project's forms, whose protected internal hooks the UI component calls through the lifecycle.
 */
using GameFramework;
using GameFramework.UI;
using UnityEngine;

namespace GameFramework.UI
{
    public interface IUIForm
    {
        int SerialId { get; }
        string UIFormAssetName { get; }
        object Handle { get; }
        IUIGroup UIGroup { get; }
        int DepthInUIGroup { get; }
        bool PauseCoveredUIForm { get; }
    }

    public interface IUIGroup
    {
        string Name { get; }
        int Depth { get; set; }
        bool Pause { get; set; }
        int UIFormCount { get; }
        IUIForm CurrentUIForm { get; }
        object Helper { get; }
        bool HasUIForm(int serialId);
        bool HasUIForm(string uiFormAssetName);
        IUIForm GetUIForm(int serialId);
        IUIForm GetUIForm(string uiFormAssetName);
        IUIForm[] GetAllUIForms();
    }

    public interface IUIGroupHelper
    {
        void SetDepth(int depth);
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class UIGroupHelperBase : MonoBehaviour, IUIGroupHelper
    {
        public abstract void SetDepth(int depth);
    }

    public class DefaultUIGroupHelper : UIGroupHelperBase
    {
        public int Depth { get; private set; }

        public override void SetDepth(int depth)
        {
            Depth = depth;
        }
    }

    public abstract class UIFormHelperBase : MonoBehaviour
    {
        public abstract object InstantiateUIForm(object uiFormAsset);
        public abstract UIForm CreateUIForm(object uiFormInstance, IUIGroup uiGroup, object userData);
        public abstract void ReleaseUIForm(object uiFormAsset, object uiFormInstance);
    }

    /// <summary>Instantiates the prefab and puts the copy under its group's object.</summary>
    public class DefaultUIFormHelper : UIFormHelperBase
    {
        public override object InstantiateUIForm(object uiFormAsset)
        {
            var instance = Instantiate((GameObject)uiFormAsset);
            instance.SetActive(true);
            return instance;
        }

        public override UIForm CreateUIForm(object uiFormInstance, IUIGroup uiGroup, object userData)
        {
            var gameObject = (GameObject)uiFormInstance;
            var transform = gameObject.transform;
            transform.SetParent(((MonoBehaviour)uiGroup.Helper).transform);
            transform.localScale = Vector3.one;
            return gameObject.GetComponent<UIForm>() ?? gameObject.AddComponent<UIForm>();
        }

        public override void ReleaseUIForm(object uiFormAsset, object uiFormInstance)
        {
            Destroy((Object)uiFormInstance);
        }
    }

    public sealed class UIForm : MonoBehaviour, IUIForm
    {
        public int SerialId { get; private set; }
        public string UIFormAssetName { get; private set; }
        public object Handle => gameObject;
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
        internal void OnCover() => Logic.OnCover();
        internal void OnReveal() => Logic.OnReveal();
        internal void OnRefocus(object userData) => Logic.OnRefocus(userData);
        internal void OnUpdate(float elapseSeconds, float realElapseSeconds) => Logic.OnUpdate(elapseSeconds, realElapseSeconds);

        internal void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            DepthInUIGroup = depthInUIGroup;
            Logic.OnDepthChanged(uiGroupDepth, depthInUIGroup);
        }
    }

    public abstract class UIFormLogic : MonoBehaviour
    {
        private bool _visible;
        private Transform _cachedTransform;

        public UIForm UIForm { get; private set; }

        public string Name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public bool Available { get; private set; }

        public bool Visible
        {
            get => Available && _visible;
            set
            {
                if (!Available || _visible == value)
                {
                    return;
                }

                _visible = value;
                InternalSetVisible(value);
            }
        }

        public Transform CachedTransform => _cachedTransform;

        public int OriginalLayer { get; private set; }

        protected internal virtual void OnInit(object userData)
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }

            UIForm = GetComponent<UIForm>();
            OriginalLayer = gameObject.layer;
        }

        protected internal virtual void OnRecycle()
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
            Available = true;
            Visible = true;
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
            gameObject.layer = OriginalLayer;
            Visible = false;
            Available = false;
        }

        protected internal virtual void OnPause()
        {
            Visible = false;
        }

        protected internal virtual void OnResume()
        {
            Visible = true;
        }

        protected internal virtual void OnCover()
        {
        }

        protected internal virtual void OnReveal()
        {
        }

        protected internal virtual void OnRefocus(object userData)
        {
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
        }

        protected virtual void InternalSetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
