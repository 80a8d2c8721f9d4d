/*
 * Audio list row for clip entries. It adds a last-time text and refreshes the clip list after a
 * successful delete.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor.AudioListViewItem
{
    public class ClipAudioItem : BaseAudioItem
    {
        private Text _lastTimeTxt;

        public override void Init(ProcedureDesign procedureDesign, AudioListForm audioListForm)
        {
            // Must run before base.Init, which adds listeners to the toggle and buttons.
            TransformUtility.RecursionSetValue(this.transform, this);
            base.Init(procedureDesign, audioListForm);
        }

        protected override void OnClickDelBtnHandler()
        {
            _audioController.DeleteAudio(_audioID, success =>
            {
                if (success)
                {
                    // Only the clip list is rebuilt; a failed delete leaves the rows as they are.
                    _audioListForm.RefreshClipAudioItems();
                }
            });
        }

        public override void SetValue(int number, Audio audioInfo, bool selected)
        {
            base.SetValue(number, audioInfo, selected);

            // Shows LastTimeTicksStr as given.
            _lastTimeTxt.text = audioInfo.LastTimeTicksStr;
        }
    }
}
