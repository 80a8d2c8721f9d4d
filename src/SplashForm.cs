/*
 * Splash form with 0.2-second fades; once given its procedure, it starts the hide fade with a
 * callback that moves the procedure on to resource initialization.
 */
using UnityEngine;

namespace SolraDor
{
    public class SplashForm : FormBase
    {
        private ProcedureSplash _procedureSplash;

        protected override float showFadeTime => 0.2f;
        protected override float hideFadeTime => 0.2f;

        public void OnOpenForm(ProcedureSplash procedureSplash)
        {
            _procedureSplash = procedureSplash;
            DoHideFade(() =>
            {
                _procedureSplash.ToProcedureInitResources();
            });
        }
    }
}
