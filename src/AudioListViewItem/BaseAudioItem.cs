/*
 * One row of the audio library list. It shows an audio entry's number, name, duration, size, type,
 * link and selection state, and turns the row's controls into calls on the audio controller.
 * Subclasses must fill the widget fields before calling Init, because Init adds listeners to them.
 * SetValue then fills a row and remembers its audio ID. Cut and bind close the list form only when
 * the controller reports success; delete is left to each subclass.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor.AudioListViewItem
{
    public abstract class BaseAudioItem : MonoBehaviour
    {
        protected Toggle _toggle;
        protected Text _numTxt;
        protected Text _nameTxt;
        protected Text _timeTxt;
        protected Text _sizeTxt;
        protected Text _typeTxt;
        protected Text _linkTxt;
        protected Button _delBtn;
        protected Button _cutBtn;
        protected Button _selectBtn;

        /// <summary>
        /// Set by SetValue. Cut, bind and delete all act on this ID, so a row must be filled before
        /// its buttons are used.
        /// </summary>
        protected string _audioID;
        protected ProcedureDesign _procedureDesign;
        protected UIController _uiController;
        protected AudioController _audioController;

        protected AudioListForm _audioListForm;


        /// <summary>
        /// Listeners are added each time this runs, so calling it twice on one row makes each click
        /// fire twice.
        /// </summary>
        public virtual void Init(ProcedureDesign procedureDesign, AudioListForm audioListForm)
        {
            _procedureDesign = procedureDesign;
            _uiController = procedureDesign.UIController;
            _audioController = procedureDesign.AudioController;
            _audioListForm = audioListForm;

            // Toggle changes go to the form, which owns the selection across rows.
            _toggle.onValueChanged.AddListener(OnValueChangeTogHandler);
            _delBtn.onClick.AddListener(OnClickDelBtnHandler);
            _cutBtn.onClick.AddListener(OnClickCutBtnHandler);
            _selectBtn.onClick.AddListener(OnClickSelectBtnHandler);
        }

        public virtual void SetValue(int number, Audio audioInfo, bool selected)
        {
            _numTxt.text = number.ToString();
            _nameTxt.text = audioInfo.name;
            _timeTxt.text = GameUtility.GetStdTimeStr(GameUtility.GetStdTime(audioInfo.time));
            // The "F" format uses the current culture's default decimals. With two decimals, 3.5
            // shows as "3.50M".
            _sizeTxt.text = $"{audioInfo.size:F}M";
            _typeTxt.text = audioInfo.type;
            _linkTxt.text = audioInfo.link.ToString();
            // Setting the toggle without notifying stops a refill from calling back into the
            // form's selection handling.
            _toggle.SetIsOnWithoutNotify(selected);
            // The bind ("select") button is visible only on the selected row.
            _selectBtn.SetActive(selected);
            _audioID = audioInfo.audioID;
        }

        /// <summary>
        /// Lets the form change a row's selection without raising OnValueChangeTogHandler again.
        /// </summary>
        public void ToggleItem(bool value)
        {
            _toggle.SetIsOnWithoutNotify(value);
            _selectBtn.SetActive(value);
        }

        protected void OnValueChangeTogHandler(bool value)
        {
            _audioListForm.ItemToggleHandler(this, value);
        }

        protected abstract void OnClickDelBtnHandler();
        
        protected void OnClickCutBtnHandler()
        {
            // On failure the form stays open and nothing else changes.
            _audioController.EnterCutAudio(_audioID, success =>
            {
                if (success)
                {
                    _uiController.CloseAudioListForm();
                }
            });
        }

        protected void OnClickSelectBtnHandler()
        {
            _audioController.BindsAudio(_audioID, success =>
            {
                if (success)
                {
                    _uiController.CloseAudioListForm();
                }
            });
        }
    }
}
