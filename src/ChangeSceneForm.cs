/*
 * Progress bar for scene changes, showing a fraction as a fill and as a percentage.
 */
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class ChangeSceneForm : FormBase
    {
        private Image _fillImg;
        private Text _progressTxt;

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            root.RecursionSetValue(this);
        }

        public void SetProgress(float progress)
        {
            // An input of 0.456 becomes 46, giving a fill of 0.46 and 46%; out-of-range input is
            // clamped, so 1.2 shows 100%.
            int num = Mathf.RoundToInt(progress * 100.0f);
            num = Mathf.Max(0, Mathf.Min(num, 100));
            _fillImg.fillAmount = num * 0.01f;
            _progressTxt.text = num + "%";
        }
    }
}
