/*
 * On entry, caches the resource component and starts resource initialization; the FSM moves on to
 * ProcedurePreload only from the completion callback, so this procedure stays active until
 * initialization reports done.
 */
using GameFramework.Fsm;
using GameFramework.Resource;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class ProcedureInitResources : GameFramework.Procedure.ProcedureBase
    {
        private ResourceComponent _resourceComponent;
        
        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            
            InitProcedure();
            // 初始化资源
            _resourceComponent.InitResources(() =>
            {
                ChangeState<ProcedurePreload>(procedureOwner);
            });
        }
        
        private void InitProcedure() {
            _resourceComponent = GameEntry.ResourceComponent;
        }
    }
}
