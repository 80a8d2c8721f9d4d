/*
 * Decides when every drone's mission checksum has settled, then reports them all together. Receive
 * files each report into one of two tables. Plain checksums settle once a full tick passes with
 * none of them changing. CRC check codes settle once each has stayed the same for
 * CHECKCODE_WAIT_TIMES ticks. Each tick ages or clears that change state; when both tables are
 * settled it passes a merged copy to the completion callback, and with both tables empty it calls
 * the empty callback. Either callback fires again on every tick while its condition holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class CheckCodeTimer : TimerBase
    {
        private const int CHECKCODE_WAIT_TIMES = 3;

        /// <summary>
        /// receive is true when the drone's checksum changed since the last tick. A drone's first
        /// report is stored as false, so it does not hold completion back.
        /// </summary>
        private readonly Dictionary<int, (uint checksum, bool receive)> _checksumDict;
        /// <summary>
        /// times counts ticks since the code last changed and stops rising at CHECKCODE_WAIT_TIMES.
        /// </summary>
        private readonly Dictionary<int, (uint checksum, int times)> _checkCodeDict;
        private Action<Dictionary<int, (uint checksum, bool useCrcCheckCode)>> _onCompleted;
        private Action _onEmpty;

        public CheckCodeTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
            _checksumDict = new Dictionary<int, (uint checksum, bool receive)>();
            _checkCodeDict = new Dictionary<int, (uint, int)>();
        }

        public void Subscribe(Action<Dictionary<int, (uint checksum, bool useCrcCheckCode)>> onCompleted, Action onEmpty)
        {
            // Removing before adding keeps a handler from being attached twice when Subscribe is
            // called again.
            _onCompleted -= onCompleted;
            _onCompleted += onCompleted;

            _onEmpty -= onEmpty;
            _onEmpty += onEmpty;
        }

        public void Unsubscribe()
        {
            _onCompleted = null;
            _onEmpty = null;
        }

        public void Receive(int droneID, uint checksum, bool useCrcCheckCode)
        {
            if (useCrcCheckCode)
            {
                if (_checkCodeDict.TryGetValue(droneID, out var checkCodeTuple))
                {
                    // A changed code restarts its count at zero. An identical code is written back
                    // unchanged, so repeats of the same code never delay completion.
                    _ = checkCodeTuple.checksum != checksum
                        ? _checkCodeDict[droneID] = (checksum, 0)
                        : _checkCodeDict[droneID] = checkCodeTuple; // 数据相同
                }
                else
                {
                    _checkCodeDict[droneID] = (checksum, 0);
                }
            }
            else
            {
                if (_checksumDict.TryGetValue(droneID, out var checksumTuple))
                {
                    // A changed checksum is flagged for the next tick. An identical repeat leaves
                    // the entry as it was.
                    _ = checksumTuple.checksum != checksum
                        ? _checksumDict[droneID] = (checksum, true)
                        : _checksumDict[droneID] = checksumTuple;
                }
                else
                {
                    _checksumDict[droneID] = (checksum, false);
                }
            }
        }

        protected override void Execute()
        {
            if (!_isEnable) return;

            if (_checksumDict.Count == 0 && _checkCodeDict.Count == 0)
            {
                _onEmpty?.Invoke();
                return;
            }

            var equal = true;

            if (_checksumDict.Count > 0)
            {
                // Settled only if no entry was flagged since the previous tick. Otherwise the
                // flags are cleared and this tick reports nothing, so the next tick settles unless
                // another change arrives.
                var unique = _checksumDict.Values.All(tuple => !tuple.receive);
                if (!unique)
                {
                    // The keys are copied to an array first because the loop writes values back
                    // into the same dictionary.
                    foreach (var droneID in _checksumDict.Keys.ToArray())
                    {
                        var (checksum, receive) = _checksumDict[droneID];
                        if (receive)
                        {
                            _checksumDict[droneID] = (checksum, false);
                        }
                    }

                    equal = false;
                }
            }

            if (_checkCodeDict.Count > 0) // CheckCode
            {
                // Example: a code received just before tick 1 is counted to 1, 2 and 3 by ticks 1
                // to 3. It first counts as settled on tick 4.
                var unique = _checkCodeDict.Values.All(tuple => tuple.times >= CHECKCODE_WAIT_TIMES);
                if (!unique)
                {
                    foreach (var droneID in _checkCodeDict.Keys.ToArray())
                    {
                        var (checksum, times) = _checkCodeDict[droneID];
                        if (times < CHECKCODE_WAIT_TIMES)
                        {
                            _checkCodeDict[droneID] = (checksum, times + 1);
                        }
                    }

                    equal = false;
                }
            }

            if (!equal) return;

            // A fresh dictionary is built on each completion. A drone present in both tables keeps
            // its CRC entry, because that table is written second.
            var resultDict = new Dictionary<int, (uint checksum, bool useCrcCheckCode)>();
            foreach (var kv in _checksumDict)
            {
                resultDict[kv.Key] = (kv.Value.checksum, false);
            }

            foreach (var kv in _checkCodeDict)
            {
                resultDict[kv.Key] = (kv.Value.checksum, true);
            }

            _onCompleted?.Invoke(resultDict);
        }

        /// <summary>
        /// Both tables are emptied on every stop. A restarted timer reports empty until new
        /// checksums arrive.
        /// </summary>
        protected override void ResetData()
        {
            _checksumDict.Clear();
            _checkCodeDict.Clear();
        }
    }
}
