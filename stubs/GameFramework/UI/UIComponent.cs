/*
 * Stand-in for UnityGameFramework.Runtime's UIComponent. The launcher sets the UI groups (name and
 * depth) and the helper type names. OpenUIForm returns a serial id at once, loads the form's prefab
 * through the resource component, and in a later frame instantiates it into its group and runs
 * OnInit/OnOpen; a closed form is recycled and reused by the next open of the same asset. Results
 * are reported with OpenUIFormSuccess/Failure and CloseUIFormComplete events.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Resource;
using GameFramework.UI;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class UIComponent : GameFrameworkComponent
    {
        [Serializable]
        public sealed class UIGroupSetting
        {
            public string Name;
            public int Depth;

            public UIGroupSetting()
            {
            }

            public UIGroupSetting(string name, int depth)
            {
                Name = name;
                Depth = depth;
            }
        }

        private sealed class UIGroup : IUIGroup
        {
            private sealed class Entry
            {
                public UIForm UIForm;
                public bool Paused;
                public bool Covered;
            }

            // Top form first.
            private readonly List<Entry> _entries = new List<Entry>();
            private int _depth;
            private bool _pause;

            public UIGroup(string name, int depth, UIGroupHelperBase helper)
            {
                Name = name;
                Helper = helper;
                Depth = depth;
            }

            public string Name { get; }
            public object Helper { get; }
            public int UIFormCount => _entries.Count;
            public IUIForm CurrentUIForm => _entries.Count > 0 ? _entries[0].UIForm : null;

            public int Depth
            {
                get => _depth;
                set
                {
                    _depth = value;
                    ((UIGroupHelperBase)Helper).SetDepth(value);
                    Refresh();
                }
            }

            public bool Pause
            {
                get => _pause;
                set
                {
                    _pause = value;
                    Refresh();
                }
            }

            public bool HasUIForm(int serialId) => GetUIForm(serialId) != null;

            public bool HasUIForm(string uiFormAssetName) => GetUIForm(uiFormAssetName) != null;

            public IUIForm GetUIForm(int serialId) => _entries.Find(e => e.UIForm.SerialId == serialId)?.UIForm;

            public IUIForm GetUIForm(string uiFormAssetName) => _entries.Find(e => e.UIForm.UIFormAssetName == uiFormAssetName)?.UIForm;

            public IUIForm[] GetAllUIForms() => _entries.ConvertAll(e => (IUIForm)e.UIForm).ToArray();

            public void AddUIForm(UIForm uiForm)
            {
                _entries.Insert(0, new Entry { UIForm = uiForm, Paused = true, Covered = true });
            }

            public void RemoveUIForm(UIForm uiForm)
            {
                var entry = _entries.Find(e => e.UIForm == uiForm) ?? throw new GameFrameworkException(Utility.Text.Format("Can not find UI form info for serial id '{0}', UI form asset name is '{1}'.", uiForm.SerialId, uiForm.UIFormAssetName));
                if (!entry.Covered)
                {
                    entry.Covered = true;
                    uiForm.OnCover();
                }

                if (!entry.Paused)
                {
                    entry.Paused = true;
                    uiForm.OnPause();
                }

                _entries.Remove(entry);
            }

            public void RefocusUIForm(UIForm uiForm, object userData)
            {
                var entry = _entries.Find(e => e.UIForm == uiForm) ?? throw new GameFrameworkException("Can not find UI form info.");
                _entries.Remove(entry);
                _entries.Insert(0, entry);
            }

            /// <summary>Gives each form its depth, then pauses and covers the forms under a pausing one.</summary>
            public void Refresh()
            {
                bool pause = _pause;
                bool cover = false;
                int depth = _entries.Count;
                foreach (var entry in _entries.ToArray())
                {
                    if (entry.UIForm.DepthInUIGroup != depth)
                    {
                        entry.UIForm.OnDepthChanged(_depth, depth);
                    }

                    depth--;
                    if (pause)
                    {
                        if (!entry.Covered)
                        {
                            entry.Covered = true;
                            entry.UIForm.OnCover();
                        }

                        if (!entry.Paused)
                        {
                            entry.Paused = true;
                            entry.UIForm.OnPause();
                        }

                        continue;
                    }

                    if (entry.Paused)
                    {
                        entry.Paused = false;
                        entry.UIForm.OnResume();
                    }

                    if (entry.UIForm.PauseCoveredUIForm)
                    {
                        pause = true;
                    }

                    if (cover)
                    {
                        if (!entry.Covered)
                        {
                            entry.Covered = true;
                            entry.UIForm.OnCover();
                        }
                    }
                    else
                    {
                        if (entry.Covered)
                        {
                            entry.Covered = false;
                            entry.UIForm.OnReveal();
                        }

                        cover = true;
                    }
                }
            }

            public void Update(float elapseSeconds, float realElapseSeconds)
            {
                foreach (var entry in _entries.ToArray())
                {
                    if (entry.Paused)
                    {
                        break;
                    }

                    entry.UIForm.OnUpdate(elapseSeconds, realElapseSeconds);
                }
            }
        }

        private sealed class OpenInfo
        {
            public int SerialId;
            public UIGroup UIGroup;
            public bool PauseCoveredUIForm;
            public object UserData;
        }

        public List<UIGroupSetting> UIGroups = new List<UIGroupSetting>();
        public Transform InstanceRoot;
        public string UIGroupHelperTypeName = "UnityGameFramework.Runtime.DefaultUIGroupHelper";
        public string UIFormHelperTypeName = "UnityGameFramework.Runtime.DefaultUIFormHelper";

        private readonly Dictionary<string, UIGroup> _uiGroups = new Dictionary<string, UIGroup>(StringComparer.Ordinal);
        private readonly Dictionary<int, string> _uiFormsBeingLoaded = new Dictionary<int, string>();
        private readonly HashSet<int> _uiFormsToReleaseOnLoad = new HashSet<int>();
        private readonly Queue<UIForm> _recycleQueue = new Queue<UIForm>();
        private readonly Dictionary<string, List<GameObject>> _freeInstances = new Dictionary<string, List<GameObject>>(StringComparer.Ordinal);
        private UIFormHelperBase _uiFormHelper;
        private int _serial;

        public float InstanceAutoReleaseInterval { get; set; } = 60f;
        public float InstanceExpireTime { get; set; } = 60f;

        private void Start()
        {
            if (InstanceRoot == null)
            {
                InstanceRoot = new GameObject("UI Form Instances").transform;
                InstanceRoot.SetParent(transform);
                InstanceRoot.localScale = Vector3.one;
            }

            InstanceRoot.gameObject.layer = LayerMask.NameToLayer("UI");
            var helperObject = new GameObject("UI Form Helper");
            helperObject.transform.SetParent(transform);
            _uiFormHelper = (UIFormHelperBase)helperObject.AddComponent(FindHelperType(UIFormHelperTypeName));
            foreach (var setting in UIGroups)
            {
                if (!AddUIGroup(setting.Name, setting.Depth))
                {
                    Log.Warning("Add UI group '{0}' failure.", setting.Name);
                }
            }
        }

        private void Update()
        {
            while (_recycleQueue.Count > 0)
            {
                var uiForm = _recycleQueue.Dequeue();
                var assetName = uiForm.UIFormAssetName;
                uiForm.OnRecycle();
                if (!_freeInstances.TryGetValue(assetName, out var instances))
                {
                    instances = new List<GameObject>();
                    _freeInstances.Add(assetName, instances);
                }

                instances.Add(uiForm.gameObject);
            }

            foreach (var uiGroup in new List<UIGroup>(_uiGroups.Values))
            {
                uiGroup.Update(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }

        public bool HasUIGroup(string uiGroupName) => uiGroupName != null && _uiGroups.ContainsKey(uiGroupName);

        public IUIGroup GetUIGroup(string uiGroupName) => uiGroupName != null && _uiGroups.TryGetValue(uiGroupName, out var uiGroup) ? uiGroup : null;

        public bool AddUIGroup(string uiGroupName, int depth)
        {
            if (string.IsNullOrEmpty(uiGroupName) || HasUIGroup(uiGroupName))
            {
                return false;
            }

            var groupObject = new GameObject("UI Group - " + uiGroupName, typeof(RectTransform));
            groupObject.layer = LayerMask.NameToLayer("UI");
            groupObject.transform.SetParent(InstanceRoot);
            groupObject.transform.localScale = Vector3.one;
            var helper = (UIGroupHelperBase)groupObject.AddComponent(FindHelperType(UIGroupHelperTypeName));
            _uiGroups.Add(uiGroupName, new UIGroup(uiGroupName, depth, helper));
            return true;
        }

        public bool HasUIForm(int serialId)
        {
            foreach (var uiGroup in _uiGroups.Values)
            {
                if (uiGroup.HasUIForm(serialId))
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasUIForm(string uiFormAssetName) => GetUIForm(uiFormAssetName) != null;

        public UIForm GetUIForm(int serialId)
        {
            foreach (var uiGroup in _uiGroups.Values)
            {
                if (uiGroup.GetUIForm(serialId) is UIForm uiForm)
                {
                    return uiForm;
                }
            }

            return null;
        }

        public UIForm GetUIForm(string uiFormAssetName)
        {
            if (string.IsNullOrEmpty(uiFormAssetName))
            {
                throw new GameFrameworkException("UI form asset name is invalid.");
            }

            foreach (var uiGroup in _uiGroups.Values)
            {
                if (uiGroup.GetUIForm(uiFormAssetName) is UIForm uiForm)
                {
                    return uiForm;
                }
            }

            return null;
        }

        public UIForm[] GetAllLoadedUIForms()
        {
            var results = new List<UIForm>();
            foreach (var uiGroup in _uiGroups.Values)
            {
                foreach (var uiForm in uiGroup.GetAllUIForms())
                {
                    results.Add((UIForm)uiForm);
                }
            }

            return results.ToArray();
        }

        public bool IsLoadingUIForm(int serialId) => _uiFormsBeingLoaded.ContainsKey(serialId);

        public bool IsLoadingUIForm(string uiFormAssetName)
        {
            if (string.IsNullOrEmpty(uiFormAssetName))
            {
                throw new GameFrameworkException("UI form asset name is invalid.");
            }

            return _uiFormsBeingLoaded.ContainsValue(uiFormAssetName);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData)
        {
            if (string.IsNullOrEmpty(uiFormAssetName))
            {
                throw new GameFrameworkException("UI form asset name is invalid.");
            }

            if (!_uiGroups.TryGetValue(uiGroupName ?? string.Empty, out var uiGroup))
            {
                throw new GameFrameworkException(Utility.Text.Format("UI group '{0}' is not exist.", uiGroupName));
            }

            int serialId = ++_serial;
            if (_freeInstances.TryGetValue(uiFormAssetName, out var instances) && instances.Count > 0)
            {
                var instance = instances[instances.Count - 1];
                instances.RemoveAt(instances.Count - 1);
                InternalOpenUIForm(serialId, uiFormAssetName, uiGroup, instance, pauseCoveredUIForm, false, 0f, userData);
                return serialId;
            }

            _uiFormsBeingLoaded.Add(serialId, uiFormAssetName);
            var openInfo = new OpenInfo { SerialId = serialId, UIGroup = uiGroup, PauseCoveredUIForm = pauseCoveredUIForm, UserData = userData };
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(uiFormAssetName, null, priority,
                new LoadAssetCallbacks(OnLoadAssetSuccess, OnLoadAssetFailure), openInfo);
            return serialId;
        }

        public void CloseUIForm(int serialId, object userData)
        {
            if (_uiFormsBeingLoaded.Remove(serialId))
            {
                _uiFormsToReleaseOnLoad.Add(serialId);
                return;
            }

            var uiForm = GetUIForm(serialId) ?? throw new GameFrameworkException(Utility.Text.Format("Can not find UI form '{0}'.", serialId));
            CloseUIForm(uiForm, userData);
        }

        public void CloseUIForm(UIForm uiForm, object userData)
        {
            if (uiForm == null)
            {
                throw new GameFrameworkException("UI form is invalid.");
            }

            var uiGroup = (UIGroup)uiForm.UIGroup ?? throw new GameFrameworkException("UI group is invalid.");
            uiGroup.RemoveUIForm(uiForm);
            uiForm.OnClose(false, userData);
            uiGroup.Refresh();
            EventComponent.FireEvent(this, new CloseUIFormCompleteEventArgs
            {
                SerialId = uiForm.SerialId, UIFormAssetName = uiForm.UIFormAssetName, UIGroup = uiGroup, UserData = userData
            });
            _recycleQueue.Enqueue(uiForm);
        }

        public void RefocusUIForm(UIForm uiForm, object userData)
        {
            var uiGroup = (UIGroup)uiForm.UIGroup ?? throw new GameFrameworkException("UI group is invalid.");
            uiGroup.RefocusUIForm(uiForm, userData);
            uiGroup.Refresh();
            uiForm.OnRefocus(userData);
        }

        private void OnLoadAssetSuccess(string uiFormAssetName, object uiFormAsset, float duration, object userData)
        {
            var openInfo = (OpenInfo)userData;
            if (_uiFormsToReleaseOnLoad.Remove(openInfo.SerialId))
            {
                return;
            }

            _uiFormsBeingLoaded.Remove(openInfo.SerialId);
            InternalOpenUIForm(openInfo.SerialId, uiFormAssetName, openInfo.UIGroup, _uiFormHelper.InstantiateUIForm(uiFormAsset),
                openInfo.PauseCoveredUIForm, true, duration, openInfo.UserData);
        }

        private void OnLoadAssetFailure(string uiFormAssetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            var openInfo = (OpenInfo)userData;
            if (_uiFormsToReleaseOnLoad.Remove(openInfo.SerialId))
            {
                return;
            }

            _uiFormsBeingLoaded.Remove(openInfo.SerialId);
            var message = Utility.Text.Format("Load UI form failure, asset name '{0}', status '{1}', error message '{2}'.", uiFormAssetName, status, errorMessage);
            FireOpenFailure(openInfo.SerialId, uiFormAssetName, openInfo.UIGroup, openInfo.PauseCoveredUIForm, message, openInfo.UserData);
        }

        private void InternalOpenUIForm(int serialId, string uiFormAssetName, UIGroup uiGroup, object uiFormInstance, bool pauseCoveredUIForm,
            bool isNewInstance, float duration, object userData)
        {
            try
            {
                var uiForm = _uiFormHelper.CreateUIForm(uiFormInstance, uiGroup, userData) ?? throw new GameFrameworkException("Can not create UI form in UI form helper.");
                uiForm.OnInit(serialId, uiFormAssetName, uiGroup, pauseCoveredUIForm, isNewInstance, userData);
                uiGroup.AddUIForm(uiForm);
                uiForm.OnOpen(userData);
                uiGroup.Refresh();
                EventComponent.FireEvent(this, new OpenUIFormSuccessEventArgs { UIForm = uiForm, Duration = duration, UserData = userData });
            }
            catch (Exception exception)
            {
                FireOpenFailure(serialId, uiFormAssetName, uiGroup, pauseCoveredUIForm, exception.ToString(), userData);
            }
        }

        private void FireOpenFailure(int serialId, string uiFormAssetName, UIGroup uiGroup, bool pauseCoveredUIForm, string errorMessage, object userData)
        {
            Log.Warning("Open UI form failure, asset name '{0}', error message '{1}'.", uiFormAssetName, errorMessage);
            EventComponent.FireEvent(this, new OpenUIFormFailureEventArgs
            {
                SerialId = serialId, UIFormAssetName = uiFormAssetName, UIGroupName = uiGroup.Name,
                PauseCoveredUIForm = pauseCoveredUIForm, ErrorMessage = errorMessage, UserData = userData
            });
        }

        private static Type FindHelperType(string typeName)
        {
            return GameEntry.FindType(typeName) ?? throw new GameFrameworkException(Utility.Text.Format("Can not find helper type '{0}'.", typeName));
        }
    }
}
