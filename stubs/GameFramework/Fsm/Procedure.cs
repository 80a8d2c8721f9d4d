/*
 * Stand-in for GameFramework.Procedure and UnityGameFramework.Runtime's ProcedureComponent. The
 * launcher sets the available procedure type names and the entrance one; at the end of the first
 * frame the component builds the procedure FSM and enters the entrance procedure, then updates it
 * every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ProcedureComponent : GameFrameworkComponent, IProcedureManager
    {
        public string[] AvailableProcedureTypeNames = Array.Empty<string>();
        public string EntranceProcedureTypeName;

        private Fsm<IProcedureManager> _procedureFsm;

        /// <summary>
        /// Before the FSM is built, this gives null, whereas GameFramework's procedure manager
        /// throws GameFrameworkException when asked for its current procedure before
        /// initialization.
        /// </summary>
        public ProcedureBase CurrentProcedure => (ProcedureBase)_procedureFsm?.CurrentState;

        private void Start()
        {
            StartCoroutine(StartEntranceProcedure());
        }

        private IEnumerator StartEntranceProcedure()
        {
            var procedures = new List<ProcedureBase>();
            Type entranceType = null;
            foreach (var typeName in AvailableProcedureTypeNames)
            {
                var type = GameEntry.FindType(typeName);
                if (type == null)
                {
                    Log.Error("Can not find procedure type '{0}'.", typeName);
                    yield break;
                }

                procedures.Add((ProcedureBase)Activator.CreateInstance(type));
                if (typeName == EntranceProcedureTypeName)
                {
                    entranceType = type;
                }
            }

            if (entranceType == null)
            {
                Log.Error("Entrance procedure is invalid.");
                yield break;
            }

            _procedureFsm = new Fsm<IProcedureManager>(procedures.ToArray());
            yield return new WaitForEndOfFrame();
            _procedureFsm.Start(entranceType);
        }

        private void Update()
        {
            _procedureFsm?.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void OnDestroy()
        {
            _procedureFsm?.Shutdown();
            _procedureFsm = null;
        }
    }
}
