/*
 * Lists the camera and preview hot keys with their localized names and bound keys, building the
 * rows once when the form is initialized. While the form is open, the current ProcedurePreview
 * stays paused, and it is resumed when the form is recycled. Closing through the mask or the
 * button also clears the procedure's HotKeyForm reference.
 */
using DG.Tweening;
using SyriLia;
using SyriLia.Common;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class HotKeyForm : FormBase
    {
        private Transform _mask;
        private Button _closeBtn;
        private Transform _itemPrefab;

        private ProcedurePreview _procedurePreview;

        protected override float showFadeTime => 0.2f;
        protected override float hideFadeTime => 0.2f;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Rows are built in OnInit, not on each open, so reopening the panel reuses them
            // instead of adding duplicates.
            InitItems();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            _procedurePreview = (ProcedurePreview)GameEntry.ProcedureComponent.CurrentProcedure;

            // Pairs with Resume in OnRecycle; the procedure stays paused until this form is
            // recycled.
            _procedurePreview.Pause();
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();

            _procedurePreview.Resume();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            
            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            // A click on the mask closes the panel the same way as the close button.
            _mask.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => OnClickCloseBtnHandler());
            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _mask.RemoveAllEventTriggerHandlers();
            _closeBtn.onClick.RemoveAllListeners();
        }

        private void OnClickCloseBtnHandler()
        {
            GameEntry.UIComponent.CloseUIFormSafely(UIFormID.HotKeyForm, _ =>
            {
                _procedurePreview.HotKeyForm = null;
            });
        }

        private void InitItems()
        {
            var arr = Enum.GetValues(typeof(HotKeyID));
            foreach (HotKeyID item in arr)
            {
                var name = item.ToString();
                // Only keys whose enum name starts with Camera_ or Preview_ are listed, in the
                // order Enum.GetValues returns them.
                if (name.StartsWith("Camera_") || name.StartsWith("Preview_"))
                {
                    // Each row is a clone of _itemPrefab under the same parent, then activated;
                    // the prefab itself stays as the template.
                    var t = UnityEngine.Object.Instantiate(_itemPrefab, _itemPrefab.parent);
                    t.SetActive(true);
                    t.Find("Text").GetComponent<Text>().text = GameEntry.LocalizationComponent.GetString(item);
                    var hotKey = GameEntry.HotKeyComponent.GetHotKey(item);
                    t.Find("Tip/TipTxt").GetComponent<Text>().text = HotKeyUtility.GetString(hotKey);
                }
            }
        }
    }
}
