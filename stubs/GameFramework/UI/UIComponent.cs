/*
 * Stand-in for UnityGameFramework.Runtime's UIComponent. The launcher sets the UI groups (name and
 * depth) and the group helper type name. OpenUIForm returns a serial id at once, loads the form's
 * prefab through the resource component, and in a later frame instantiates it into its group and
 * runs OnInit/OnOpen; a closed form is recycled and reused by the next open of the same asset. Results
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
            }

            // Top form first.
            private readonly List<Entry> _entries = new List<Entry>();
            private readonly int _depth;

            public UIGroup(string name, int depth, UIGroupHelperBase helper)
            {
                Name = name;
                Helper = helper;
                _depth = depth;
                helper.SetDepth(depth);
            }

            public string Name { get; }
            public UIGroupHelperBase Helper { get; }

            public bool HasUIForm(string uiFormAssetName) => GetUIForm(uiFormAssetName) != null;

            public UIForm GetUIForm(int serialId) => _entries.Find(e => e.UIForm.SerialId == serialId)?.UIForm;

            public UIForm GetUIForm(string uiFormAssetName) => _entries.Find(e => e.UIForm.UIFormAssetName == uiFormAssetName)?.UIForm;

            public void AddUIForm(UIForm uiForm)
            {
                _entries.Insert(0, new Entry { UIForm = uiForm, Paused = true });
            }

            public void RemoveUIForm(UIForm uiForm)
            {
                var entry = _entries.Find(e => e.UIForm == uiForm);
                if (!entry.Paused)
                {
                    entry.Paused = true;
                    uiForm.OnPause();
                }

                _entries.Remove(entry);
            }

            /// <summary>Gives each form its depth, then pauses the forms under a pausing one.</summary>
            public void Refresh()
            {
                // Only pausing is handled here. The framework's Refresh also tracks covered forms
                // and calls OnCover and OnReveal, which this stub never calls.
                bool pause = false;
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
        public string UIGroupHelperTypeName;

        private readonly Dictionary<string, UIGroup> _uiGroups = new Dictionary<string, UIGroup>(StringComparer.Ordinal);
        private readonly Dictionary<int, string> _uiFormsBeingLoaded = new Dictionary<int, string>();
        private readonly HashSet<int> _uiFormsToReleaseOnLoad = new HashSet<int>();
        private readonly Queue<UIForm> _recycleQueue = new Queue<UIForm>();
        private readonly Dictionary<string, List<GameObject>> _freeInstances = new Dictionary<string, List<GameObject>>(StringComparer.Ordinal);
        private int _serial;

        /// <summary>
        /// Neither value is read in this stub, so recycled instances stay in the free list until
        /// the component is destroyed. The framework's instance pool releases unused instances once
        /// they expire.
        /// </summary>
        public float InstanceAutoReleaseInterval { get; set; } = 60f;
        public float InstanceExpireTime { get; set; } = 60f;

        private void Start()
        {
            var instanceRoot = new GameObject("UI Form Instances").transform;
            instanceRoot.SetParent(transform);
            instanceRoot.gameObject.layer = LayerMask.NameToLayer("UI");
            var helperType = GameEntry.FindType(UIGroupHelperTypeName) ?? throw new GameFrameworkException(Utility.Text.Format("Can not find helper type '{0}'.", UIGroupHelperTypeName));
            foreach (var setting in UIGroups)
            {
                var groupObject = new GameObject("UI Group - " + setting.Name, typeof(RectTransform));
                groupObject.layer = LayerMask.NameToLayer("UI");
                groupObject.transform.SetParent(instanceRoot);
                var helper = (UIGroupHelperBase)groupObject.AddComponent(helperType);
                _uiGroups.Add(setting.Name, new UIGroup(setting.Name, setting.Depth, helper));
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

        public IUIGroup GetUIGroup(string uiGroupName) => uiGroupName != null && _uiGroups.TryGetValue(uiGroupName, out var uiGroup) ? uiGroup : null;

        public bool HasUIForm(string uiFormAssetName) => GetUIForm(uiFormAssetName) != null;

        public UIForm GetUIForm(int serialId)
        {
            foreach (var uiGroup in _uiGroups.Values)
            {
                var uiForm = uiGroup.GetUIForm(serialId);
                if (uiForm != null)
                {
                    return uiForm;
                }
            }

            return null;
        }

        public UIForm GetUIForm(string uiFormAssetName)
        {
            foreach (var uiGroup in _uiGroups.Values)
            {
                var uiForm = uiGroup.GetUIForm(uiFormAssetName);
                if (uiForm != null)
                {
                    return uiForm;
                }
            }

            return null;
        }

        public bool IsLoadingUIForm(string uiFormAssetName) => _uiFormsBeingLoaded.ContainsValue(uiFormAssetName);

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData)
        {
            // An unknown group name throws KeyNotFoundException from the dictionary here. The
            // framework checks the name first and throws its own exception.
            var uiGroup = _uiGroups[uiGroupName];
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
            var uiGroup = (UIGroup)uiForm.UIGroup;
            uiGroup.RemoveUIForm(uiForm);
            uiForm.OnClose(false, userData);
            uiGroup.Refresh();
            EventComponent.FireEvent(this, new CloseUIFormCompleteEventArgs
            {
                SerialId = uiForm.SerialId, UIFormAssetName = uiForm.UIFormAssetName, UIGroup = uiGroup, UserData = userData
            });
            _recycleQueue.Enqueue(uiForm);
        }

        private void OnLoadAssetSuccess(string uiFormAssetName, object uiFormAsset, float duration, object userData)
        {
            var openInfo = (OpenInfo)userData;
            // A form closed while loading is simply dropped here. The framework hands the loaded
            // asset back through its UI form helper.
            if (_uiFormsToReleaseOnLoad.Remove(openInfo.SerialId))
            {
                return;
            }

            _uiFormsBeingLoaded.Remove(openInfo.SerialId);
            var instance = Instantiate((GameObject)uiFormAsset);
            instance.SetActive(true);
            InternalOpenUIForm(openInfo.SerialId, uiFormAssetName, openInfo.UIGroup, instance, openInfo.PauseCoveredUIForm, true, duration, openInfo.UserData);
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

        private void InternalOpenUIForm(int serialId, string uiFormAssetName, UIGroup uiGroup, GameObject uiFormInstance, bool pauseCoveredUIForm,
            bool isNewInstance, float duration, object userData)
        {
            try
            {
                uiFormInstance.transform.SetParent(uiGroup.Helper.transform);
                uiFormInstance.transform.localScale = Vector3.one;
                var uiForm = uiFormInstance.GetComponent<UIForm>() ?? uiFormInstance.AddComponent<UIForm>();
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
    }
}
