/*
 * Lets the user cycle the skybox and the ground texture through the environment table, set the
 * grid size, and adjust brightness during a preview. Controls do not change the scene themselves:
 * each one asks ProcedurePreview for the change. The public Set methods update the display without
 * firing control events, and they are the only place the stored list positions change. On every
 * open the form pauses the procedure, builds the environment list if needed, and loads the current
 * values; recycling resumes it.
 */
using DG.Tweening;
using SyriLia;
using SyriLia.Common;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class SettingForm : FormBase
    {
        private Transform _mask;
        private Button _closeBtn;

        private Text _item0Txt;
        private Button _skyboxSubBtn;
        private Button _skyboxAddBtn;
        private Text _skyboxTxt;

        private Text _item1txt;
        private Button _groundSubBtn;
        private Button _groundAddBtn;
        private Text _groundTxt;
        private InputField _gridXInput;
        private InputField _gridYInput;

        private Slider _brightSlider;

        /// <summary>
        /// Each entry is (environment row Id, skybox label, ground label); sky and ground cycle the
        /// same list, so both indexes are positions in it.
        /// </summary>
        private Tuple<int, string, string>[] _envIds;
        private int _skyboxIndex;
        private int _groundTexIndex;

        private ProcedurePreview _procedurePreview;

        private ConstantComponent _constantComponent;

        protected override float showFadeTime => 0.2f;
        protected override float hideFadeTime => 0.2f;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Slider limits are set once at init from the constant component, before any value is
            // loaded.
            InitBright();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            _procedurePreview = (ProcedurePreview)GameEntry.ProcedureComponent.CurrentProcedure;
            _procedurePreview.Pause();

            _constantComponent = GameEntry.ConstantComponent;

            // Must run after _procedurePreview is assigned, since loading the grid size reads from
            // the procedure.
            OnEndEnter();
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

            _mask.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerClick, _ => OnClickCloseBtnHandler());
            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _skyboxSubBtn.onClick.AddListener(OnClickSkyboxSubBtnHandler);
            _skyboxAddBtn.onClick.AddListener(OnClickSkyboxAddBtnHandler);
            _groundSubBtn.onClick.AddListener(OnClickGroundSubBtnHandler);
            _groundAddBtn.onClick.AddListener(OnClickGroundAddBtnHandler);
            _gridXInput.onEndEdit.AddListener(OnEndEditGridXInputHandler);
            _gridYInput.onEndEdit.AddListener(OnEndEditGridYInputHandler);
            _brightSlider.onValueChanged.AddListener(OnValueChangedBrightSliderHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _mask.RemoveAllEventTriggerHandlers();
            _closeBtn.onClick.RemoveAllListeners();
            _skyboxSubBtn.onClick.RemoveAllListeners();
            _skyboxAddBtn.onClick.RemoveAllListeners();
            _groundSubBtn.onClick.RemoveAllListeners();
            _groundAddBtn.onClick.RemoveAllListeners();
            _gridXInput.onEndEdit.RemoveAllListeners();
            _gridYInput.onEndEdit.RemoveAllListeners();
            _brightSlider.onValueChanged.RemoveAllListeners();
        }

        public void SetSkybox(int envId)
        {
            // envId is expected to be one of the rows' Ids; the entry's position becomes the point
            // the sub and add buttons step from.
            var p = _envIds.FirstOrDefault(p => p.Item1 == envId);
            var index = Array.IndexOf(_envIds, p);
            _skyboxIndex = index;
            _skyboxTxt.text = p.Item2;
        }

        public void SetGroundTex(int envId)
        {
            var p = _envIds.FirstOrDefault(p => p.Item1 == envId);
            var index = Array.IndexOf(_envIds, p);
            _groundTexIndex = index;
            _groundTxt.text = p.Item3;
        }

        public void SetGround(int gridX, int gridZ)
        {
            // Written without firing the fields' events, so showing values does not send them back
            // to the procedure.
            _gridXInput.SetTextWithoutNotify(gridX.ToString());
            _gridYInput.SetTextWithoutNotify(gridZ.ToString());
        }

        public void SetBrightness(float brightness)
        {
            _brightSlider.SetValueWithoutNotify(brightness);
        }

        private void OnClickCloseBtnHandler()
        {
            GameEntry.UIComponent.CloseUIFormSafely(UIFormID.SettingForm, _ =>
            {
                _procedurePreview.SettingForm = null;
            });
        }

        private void OnClickSkyboxSubBtnHandler()
        {
            // Stepping down from the first entry wraps to the last. The handler leaves
            // _skyboxIndex and the label alone; those change only through SetSkybox.
            int index = _skyboxIndex - 1;
            if (index < 0)
            {
                index = _envIds.Length - 1;
            }
            _procedurePreview.SetSkybox(_envIds[index].Item1);
        }

        private void OnClickSkyboxAddBtnHandler()
        {
            // Wraps the other way: with 3 entries and _skyboxIndex 2, index 3 becomes 0.
            int index = _skyboxIndex + 1;
            if (index >= _envIds.Length)
            {
                index = 0;
            }
            _procedurePreview.SetSkybox(_envIds[index].Item1);
        }

        private void OnClickGroundSubBtnHandler()
        {
            // Ground texture cycles the same list with its own index, so sky and ground can sit on
            // different entries.
            int index = _groundTexIndex - 1;
            if (index < 0)
            {
                index = _envIds.Length - 1;
            }
            _procedurePreview.SetGroundTex(_envIds[index].Item1);
        }
        private void OnClickGroundAddBtnHandler()
        {
            int index = _groundTexIndex + 1;
            if (index >= _envIds.Length)
            {
                index = 0;
            }
            _procedurePreview.SetGroundTex(_envIds[index].Item1);
        }

        private void OnEndEditGridXInputHandler(string value)
        {
            // Nothing happens unless both fields parse as integers. Only the edited axis is
            // clamped to the grid limits, and the field text is not rewritten here.
            if (int.TryParse(value, out var gridX) && int.TryParse(_gridYInput.text, out var gridZ))
            {
                gridX = Mathf.Clamp(gridX, _constantComponent.MinGridSize, _constantComponent.MaxGridSize);
                _procedurePreview.SetGround(gridX, gridZ);
            }
        }

        private void OnEndEditGridYInputHandler(string value)
        {
            if (int.TryParse(value, out var gridZ) && int.TryParse(_gridXInput.text, out var gridX))
            {
                // Mirror of the X handler: if the limits were 1 and 50, typing 80 sends gridZ 50,
                // with gridX taken unclamped from the other field.
                gridZ = Mathf.Clamp(gridZ, _constantComponent.MinGridSize, _constantComponent.MaxGridSize);
                _procedurePreview.SetGround(gridX, gridZ);
            }
        }

        private void OnValueChangedBrightSliderHandler(float value)
        {
            // The null check covers slider changes that arrive before the first OnOpen has set
            // _procedurePreview.
            _procedurePreview?.SetBrightness(value);
        }

        private void OnEndEnter()
        {
            // Built on the first open and kept for later opens, because SetSkybox and SetGroundTex
            // below search it.
            if (_envIds == null)
            {
                InitEnvironment();
            }

            var setting = GameEntry.SettingComponent;

            var envId = setting.GetInt("Setting.Preview.Skybox");
            SetSkybox(envId);

            envId = setting.GetInt("Setting.Preview.GroundTex");
            SetGroundTex(envId);

            // Grid size comes from the procedure, while sky, ground and brightness come from saved
            // settings.
            var (gridX, gridZ) = _procedurePreview.GetGridSize();
            SetGround(gridX, gridZ);

            var brightness = setting.GetFloat("Setting.Preview.Brightness");
            _brightSlider.SetValueWithoutNotify(brightness);
        }

        private void InitBright()
        {
            var constant = GameEntry.ConstantComponent;
            _brightSlider.minValue = constant.MinBrightness;
            _brightSlider.maxValue = constant.MaxBrightness;
        }

        private void InitEnvironment()
        {
            var arr = GameEntry.DataTableComponent.GetDataTable<DataRowEnvironment>().GetAllDataRows();
            _envIds = new Tuple<int, string, string>[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                // A label is the caption text plus a 1-based number: with a caption "Sky", rows 0
                // to 2 become "Sky 1" to "Sky 3", whatever their Ids.
                var skyboxName = $"{_item0Txt.text} {i + 1}";
                var groundTexName = $"{_item1txt.text} {i + 1}";
                _envIds[i] = Tuple.Create(arr[i].Id, skyboxName, groundTexName);
            }
        }
    }
}
