/*
 * Audio list row for original (uploaded) entries. It adds an upload-time text and refreshes the
 * original-audio list after a successful delete.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor.AudioListViewItem
{
    public class OrgAudioItem : BaseAudioItem
    {
        private Text _uploadTimeTxt;


        public override void Init(ProcedureDesign procedureDesign, AudioListForm audioListForm)
        {
            // Runs before base.Init so the widgets that Init subscribes to are already set.
            TransformUtility.RecursionSetValue(this.transform, this);
            base.Init(procedureDesign, audioListForm);
        }

        protected override void OnClickDelBtnHandler()
        {
            _audioController.DeleteAudio(_audioID, success =>
            {
                if (success)
                {
                    // Only the original-audio list is rebuilt, and only on success.
                    _audioListForm.RefreshOrgAudioItems();
                }
            });
        }

        public override void SetValue(int number, Audio audioInfo, bool selected)
        {
            base.SetValue(number, audioInfo, selected);
            // The upload-time label reuses LastTimeTicksStr, the same value clip rows show as last
            // time.
            _uploadTimeTxt.text = audioInfo.LastTimeTicksStr;
        }
    }
}
