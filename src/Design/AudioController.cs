/*
 * Drives the audio panel: it imports sound files after size and length checks, binds one track to
 * the case for main playback, and runs a separate cut editor on a cloned copy of a track. Each
 * edit in the cut editor (range start and end, keep-or-remove mode, fade-in/out, volume, name)
 * changes the controller's cut fields, redraws the waveform through ReapplyFade, marks the editor
 * dirty and pushes an undo record into the shared RecordContainer. SaveCutAudio turns those fields
 * into a new or updated clip through DesignCaseComponent, and SaveAudioSuccess then reloads the
 * cut state from the saved result. Every file load goes through LoadAudio, which shows a loading
 * message and reports back through a callback. OnUpdate must run each frame to keep the shown
 * times and the cut playback range in step.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyriLia.Common;
using SyriLia.UnityTasks;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using RawImage = UnityEngine.UI.RawImage;
using UIComponent = UnityGameFramework.Runtime.UIComponent;

#endregion

namespace SolraDor.Design
{
    /// <summary>
    /// Holds both the main playback state (the bound audio) and the cut-editor state (the cloned
    /// cut audio plus its range and fade), so most public methods touch one of these two sets and a
    /// matching UIController call.
    /// </summary>
    public class AudioController
    {
        /// <summary>
        /// Foreground colour for every waveform texture this class draws, passed both to the fade
        /// redraws and to the full waveform load.
        /// </summary>
        public static readonly Color32 AUD_TEX_WAVE_COLOR = new Color32(47, 82, 218, 255);
        /// <summary>
        /// Background colour paired with AUD_TEX_WAVE_COLOR in every waveform draw.
        /// </summary>
        public static readonly Color32 AUD_TEX_BG_COLOR = new Color32(220, 216, 217, 255);

        private readonly ProcedureDesign _procedureDesign;

        /// <summary>
        /// Undo/redo history for cut-editor edits only; it is cleared whenever the cut audio is
        /// reset, saved or left, so undo never crosses into another clip.
        /// </summary>
        private readonly RecordContainer _audRecordContainer;

        private readonly UIComponent _uiComponent;
        private readonly LocalizationComponent _localizationComponent;
        private readonly ConstantComponent _constantComponent;
        private readonly DesignAudioComponent _designAudioComponent;
        private readonly DesignCaseComponent _designCaseComponent;

        /// <summary>
        /// True once any cut edit has been made and not yet saved or reset; always set through
        /// SetCutIsDirty so the UI indicator stays in step.
        /// </summary>
        private bool _cutIsDirty;

        /// <summary>
        /// 整个案例的音频
        /// </summary>
        private List<Audio> _clipAudioList;

        /// <summary>
        /// 控件当前绑定的音频
        /// </summary>
        private Audio _bindAudio;

        /// <summary>
        /// 当前编辑中的截取音频
        /// </summary>
        private Audio _cutAudio;

        /// <summary>
        /// 截取的起始时间(ms)
        /// </summary>
        private int _startCutTime;

        /// <summary>
        /// 截取的结束时间(ms)
        /// </summary>
        private int _endCutTime;

        /// <summary>
        /// 截取音频的总时间(ms)
        /// </summary>
        private int _totalCutTime;

        /// <summary>
        /// 截取音频的当前时间(ms)
        /// </summary>
        private int _curCutTime;

        /// <summary>
        /// 音频的淡入淡出,以时间形式保存,默认:淡入=1s,淡出=1s
        /// </summary>
        private readonly AudioFade _audioFade;

        /// <summary>
        /// 当前案例音频列表
        /// </summary>
        public List<Audio> ClipAudioList => _clipAudioList;

        /// <summary>
        /// 当前绑定的音频
        /// </summary>
        public Audio BindAudio => _bindAudio;

        /// <summary>
        /// 正在编辑的音频
        /// </summary>
        public Audio CutAudio => _cutAudio;

        /// <summary>
        /// 截取是裁剪还是移除
        /// </summary>
        public bool IsCutIn => _isCutIn;
        /// <summary>
        /// True keeps the range between start and end (crop); false removes that range and keeps
        /// the two outer parts.
        /// </summary>
        private bool _isCutIn = true;

        /// <summary>
        /// 截取的起始时间(ms)
        /// </summary>
        public int StartCutTime => _startCutTime;

        /// <summary>
        /// 截取的结束时间(ms)
        /// </summary>
        public int EndCutTime => _endCutTime;

        /// <summary>
        /// 截取音频的总时间(ms)
        /// </summary>
        public int TotalCutTime => _totalCutTime;

        /// <summary>
        /// 截取音频的当前时间(ms)
        /// </summary>
        public int CurCutTime => _curCutTime;

        /// <summary>
        /// 音频的淡入淡出,以时间形式保存,默认:淡入=1s,淡出=1s
        /// </summary>
        public AudioFade AudioFade => _audioFade;

        /// <summary>
        /// Takes the owning procedure and the undo container from the caller and fetches the rest
        /// from GameEntry, so it must be built after those components exist.
        /// </summary>
        public AudioController(ProcedureDesign procedureDesign, RecordContainer audRecordContainer)
        {
            _procedureDesign = procedureDesign;

            _audRecordContainer = audRecordContainer;

            _uiComponent = GameEntry.UIComponent;
            _localizationComponent = GameEntry.LocalizationComponent;
            _constantComponent = GameEntry.ConstantComponent;
            _designAudioComponent = GameEntry.DesignAudioComponent;
            _designCaseComponent = GameEntry.DesignCaseComponent;

            // Default fade lengths come from the constants and are converted by GetStdTime into
            // the same integer time scale as the cut fields.
            int fadeInTime = _constantComponent.AudioDefFadeInTime.GetStdTime();
            int fadeOutTime = _constantComponent.AudioDefFadeOutTime.GetStdTime();
            // The single AudioFade instance is readonly and shared by all fade methods; it is
            // mutated in place, never replaced.
            _audioFade = new AudioFade(fadeInTime, fadeOutTime);
        }
        
        #region Controller

        /// <summary>
        /// Returns the controller to its empty state without touching the UI or the audio
        /// component; the clip list instance is kept and only emptied.
        /// </summary>
        public void ClearController()
        {
            _cutIsDirty = false;

            _clipAudioList?.Clear();
            _bindAudio = _cutAudio = null;

            _isCutIn = true;
            // Cut range is reset to an all-zero span with crop mode on, matching the default of
            // the _isCutIn field.
            _startCutTime = _endCutTime = _totalCutTime = _curCutTime = 0;
        }

        /// <summary>
        /// Single point that changes the dirty flag, so the controller's flag and the UI's unsaved
        /// marker cannot drift apart.
        /// </summary>
        private void SetCutIsDirty(bool isDirty)
        {
            _cutIsDirty = isDirty;
            _procedureDesign.UIController.SetCutIsDirty(isDirty);
        }

        /// <summary>
        /// 检测并获取有效的Audiotime
        /// </summary>
        /// <param name="startCutTime"></param>
        /// <returns></returns>
        private bool CheckStartCutTime(ref int startCutTime)
        {
            // Minimum length that must remain after the cut, in the same time scale as the cut
            // fields.
            int minTime = _constantComponent.AudioMinCutTime.GetStdTime();
            int endTime = _endCutTime;

            //设定有效范围
            startCutTime = Mathf.Clamp(startCutTime, 0, endTime);

            //检查剪切长度
            if (_isCutIn)
            {
                // Crop mode keeps end minus start, so start may not pass end - minTime; e.g. end
                // 8000, min 1000, requested 7500 gives 7000.
                if (startCutTime > endTime - minTime) startCutTime = endTime - minTime;
            }
            else if (_totalCutTime - endTime + startCutTime < minTime) startCutTime = minTime - _totalCutTime + endTime;

            // Returns whether the adjusted value differs from the stored start, so callers skip UI
            // updates and undo records when nothing changes.
            return startCutTime != _startCutTime;
        }

        /// <summary>
        /// 检测并获取有效的Audiotime
        /// </summary>
        /// <param name="endCutTime"></param>
        /// <returns></returns>
        private bool CheckEndCutTime(ref int endCutTime)
        {
            // Mirror of CheckStartCutTime for the end handle, using the stored start and total as
            // fixed bounds.
            int minTime = _constantComponent.AudioMinCutTime.GetStdTime();
            int startTime = _startCutTime;
            int totalTime = _totalCutTime;

            //设定有效范围
            endCutTime = Mathf.Clamp(endCutTime, startTime, totalTime);

            //检查剪切长度
            if (_isCutIn)
            {
                // Crop mode: e.g. start 2000, min 1000, requested end 2500 becomes 3000 so at
                // least min is kept.
                if (endCutTime < startTime + minTime) endCutTime = startTime + minTime;
            }
            else if (_totalCutTime - endCutTime + startTime < minTime) endCutTime = _totalCutTime - minTime + startTime;

            return endCutTime != _endCutTime;
        }

        /// <summary>
        /// 当截取时间小于设定时间,限制截取范围到设定的时间
        /// </summary>
        /// <param name="minTime"></param>
        /// <param name="totalTime"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        private static void LimitCutInTime(int minTime, int totalTime, ref int startTime, ref int endTime)
        {
            // Used when switching to crop mode: if the kept span already meets minTime the range
            // is left as is.
            if (endTime - startTime >= minTime) return;

            //起始位置向从头扩展
            startTime = endTime - minTime;
            if (startTime >= 0) return;

            // When moving back would go below zero, the span is anchored at 0 instead; e.g. min
            // 1000, total 5000, start 200, end 600 gives start -400, so the range becomes 0 to
            // 1000.
            startTime = 0; //起始位置设定为0
            endTime = startTime + minTime;
            //结束位置设定为minLength,如果结束位置超出了总时间,设定为总时间
            if (endTime > totalTime) endTime = totalTime;
        }

        /// <summary>
        /// 当移除裁剪时长小于限制时间时,限制移除裁剪范围到设定的时间
        /// </summary>
        /// <param name="minTime"></param>
        /// <param name="totalTime"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        private static void LimitCutOutTime(int minTime, int totalTime, ref int startTime, ref int endTime)
        {
            // Used when switching to remove mode: curTime is the tail kept after the end, and
            // start is the head kept before the removed part.
            int curTime = totalTime - endTime;
            if (startTime + curTime >= minTime) return;

            //起始位置向从头扩展
            startTime = minTime - curTime;
            if (startTime > endTime) startTime = endTime;
        }

        /// <summary>
        /// 获取originAudio的信息
        /// </summary>
        /// <param name="audioPath"></param>
        /// <param name="onCompleted"></param>
        private void LoadAudio(string audioPath, Action<bool, AudioClip> onCompleted)
        {
            // Shows the loading message before starting the request; both callbacks below end it,
            // so each load is balanced by exactly one EndLoading.
            _procedureDesign.StartLoading(MessageType.IsLoadAudio);
            // Runs the coroutine through UnityTask; no progress callback is passed, so onProgress
            // in LoadAudioCor stays unused here.
            UnityTask.Run(() => LoadAudioCor(audioPath, null, p_error =>
            {
                _procedureDesign.EndLoading();
                // On a request error the caller gets (false, null) before the failure dialog is
                // shown.
                onCompleted?.Invoke(false, null);
                Log.Error("Import audio failure, message:" + p_error + ".");
                _uiComponent.ShowConfirmDialog(MessageType.LoadAudioFail);
            }, p_audioClip =>
            {
                _procedureDesign.EndLoading();
                // A successful request that still yields no clip is reported the same way as a
                // request error.
                if (p_audioClip == null)
                {
                    onCompleted?.Invoke(false, null);
                    Log.Error("Import audio failure, message: audio clip is null.");
                    _uiComponent.ShowConfirmDialog(MessageType.LoadAudioFail);
                    return;
                }

                onCompleted?.Invoke(true, p_audioClip);
            }));
        }

        /// <summary>
        /// 清除当前验证过的截取音频
        /// </summary>
        private void ClearCutAudio()
        {
            // Cut playback is paused before the cut data is released, so nothing keeps playing
            // from freed samples.
            SetCutAudioPlayOrPause(false);
            // Needs _cutAudio to be non-null, because its ID names the cut data to release.
            _designAudioComponent.ClearCutAudioData(_cutAudio.audioID);

            _cutAudio = null;
            // Undo history is dropped together with the cut audio, since its records point at the
            // cut state being discarded.
            _audRecordContainer.ClearRecords();
            SetCutIsDirty(false);
        }

        /// <summary>
        /// Wraps a fade change: the samples and waveform are restored without the old fade,
        /// midAction changes the fade settings, and the new fade is applied and drawn.
        /// </summary>
        private void ReapplyFade(string audioID, AudioFade audioFade, Action midAction)
        {
            var waveColor = AUD_TEX_WAVE_COLOR;
            var backColor = AUD_TEX_BG_COLOR;

            var audioClipData = _designAudioComponent.GetAudioClipData(audioID);
            var rawImage = _procedureDesign.UIController.GetAudioRawImage();

            // 恢复声音数据
            if (audioFade.IsFadeIn || audioFade.IsFadeOut)
            {
                // Restores the clip samples using the fade positions still in effect, which is why
                // this must run before midAction moves them.
                AudioUtility.RecoverFadeData(audioClipData, audioFade);
                AudioUtility.ApplyFadeTex(audioClipData.OrgData, audioClipData.Channels, audioFade, rawImage, waveColor,
                    backColor);
            }

            // The fade settings change only here, between removal and reapplication.
            midAction?.Invoke();

            // 重新绘制声音数据
            if (audioFade.IsFadeIn || audioFade.IsFadeOut)
            {
                AudioUtility.ApplyFadeData(audioClipData, audioFade);
                AudioUtility.ApplyFadeTex(audioClipData.FadeData, audioClipData.Channels, audioFade, rawImage, waveColor,
                    backColor);
            }
        }

        private void UpdateFadeIn(AudioFade audioFade)
        {
            // Fade-in starts at the range start in crop mode and at 0 in remove mode, where the
            // audio keeps its own head.
            int totalTime = _totalCutTime;
            int startTime = _isCutIn ? _startCutTime : 0;
            // The fade end is capped at the total length; e.g. total 10000, crop start 2000, fade
            // 1000 gives positions 0.2 to 0.3.
            int curTime = Mathf.Min(startTime + audioFade.FadeInTime, totalTime);

            // Fade positions are stored as fractions of the full cut-audio length, not as times.
            float startPos = startTime * 1f / totalTime;
            float endPos = curTime * 1f / totalTime;

            audioFade.StartFadeIn = startPos;
            audioFade.EndFadeIn = endPos;
        }

        private void UpdateFadeOut(AudioFade audioFade)
        {
            int totalTime = _totalCutTime;
            // Fade-out ends at the range end in crop mode and at the full length in remove mode.
            int endTime = _isCutIn ? _endCutTime : _totalCutTime;
            // Start is held at 0 or above; e.g. total 10000, end 8000, fade 1000 gives positions
            // 0.7 to 0.8.
            int curTime = Mathf.Max(endTime - audioFade.FadeOutTime, 0);

            float startPos = curTime * 1f / totalTime;
            float endPos = endTime * 1f / totalTime;

            audioFade.StartFadeOut = startPos;
            audioFade.EndFadeOut = endPos;
        }

        /// <summary>
        /// Returns false only when a cut is needed and the audio it would keep is shorter than
        /// minTime; an uncut save always passes.
        /// </summary>
        private bool CheckSaveAudioTime(bool needCutAudio, int minTime)
        {
            if (needCutAudio)
            {
                // Kept length is end - start in crop mode and head plus tail in remove mode, the
                // same measures the range checks use.
                bool cutTimeInvalid = _isCutIn
                    ? _endCutTime - _startCutTime < minTime
                    : _startCutTime + (_totalCutTime - _endCutTime) < minTime;

                if (cutTimeInvalid)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Origin audio is never overwritten: its edited samples are saved through SaveClipTask as
        /// a new clip under the case, with the cut audio's name and volume.
        /// </summary>
        private void SaveOrgCutAudio(bool needCutAudio, Audio audioInfo, AudioClipData audioClipData, bool isSource)
        {
            _procedureDesign.StartLoading(MessageType.IsSaveAudio);

            (AudioClip cutAudioClip, float[] cutFloatData) = GetSaveOrgCutAudioData(needCutAudio, audioClipData);
            // Puts the in-memory origin samples back without the fade, using the current fade
            // settings.
            AudioUtility.RecoverFadeData(audioClipData, _audioFade);

            // Wraps the copied clip and samples in their own AudioClipData, separate from the
            // origin's data.
            var processedClipData = new AudioClipData(cutAudioClip, cutFloatData);

            string caseId = _procedureDesign.CaseID;
            _designCaseComponent.SaveClipTask(processedClipData, caseId, audioInfo.name, audioInfo.volume)
                .ContinueToForeground(t =>
                {
                    // Loading ends on both outcomes; on fault only a log entry is written and the
                    // cut editor stays as it was.
                    _procedureDesign.EndLoading();

                    if (t.IsFaulted)
                    {
                        Log.Error("save clip failure, message: " + t.Exception.Message + ".");
                        return;
                    }

                    Audio newAudioInfo = t.Result;
                    SaveAudioSuccess(newAudioInfo, processedClipData, isSource, true);
                });
        }

        /// <summary>
        /// Returns either the cut result or a full copy of the origin clip, so the saved clip never
        /// shares its AudioClip or sample array with the origin.
        /// </summary>
        private (AudioClip, float[]) GetSaveOrgCutAudioData(bool needCutAudio, AudioClipData audioClipData)
        {
            AudioClip cutAudioClip;
            float[] cutFloatData;

            if (needCutAudio)
            {
                (cutAudioClip, cutFloatData) = CutAudioClip(audioClipData);
            }
            else
            {
                var preAudioClip = audioClipData.AudioClip;

                // A new clip with the same name, sample count, channels and rate as the source,
                // filled from the data's Data samples.
                cutAudioClip = AudioClip.Create(preAudioClip.name, preAudioClip.samples,
                    preAudioClip.channels,
                    preAudioClip.frequency, false);

                var orgFloatData = audioClipData.Data;
                cutAudioClip.SetData(orgFloatData, 0);

                // The sample array is copied as well, so later edits to the origin data do not
                // reach the saved copy.
                cutFloatData = new float[orgFloatData.Length];
                orgFloatData.CopyTo(cutFloatData, 0);
            }

            return (cutAudioClip, cutFloatData);
        }

        /// <summary>
        /// Clip audio (not origin) is edited in place: its AudioClipData is replaced or has its
        /// fade baked in, then the clip is saved again.
        /// </summary>
        private void SaveClipCutAudio(bool needCutAudio, Audio audioInfo, AudioClipData audioClipData, bool isSource)
        {
            bool needApplyFade = _audioFade.IsFade;

            if (needCutAudio)
            {
                (AudioClip cutAudioClip, float[] cutFloatData) = CutAudioClip(audioClipData);
                // Replaces the clip's samples in the existing data object with the cut result.
                audioClipData.ResetValue(cutAudioClip, cutFloatData);
            }
            else if (needApplyFade)
            {
                // With no cut but an active fade, the fade is written into the samples and the
                // fade state on the data is cleared.
                audioClipData.ApplyAndClearFade();
            }

            // Only changed samples need the loading message and the asynchronous SaveClipTask.
            if (needCutAudio || needApplyFade)
            {
                _procedureDesign.StartLoading(MessageType.IsSaveAudio);

                string caseId = _procedureDesign.CaseID;
                _designCaseComponent.SaveClipTask(audioClipData, caseId, audioInfo).ContinueToForeground(t =>
                {
                    _procedureDesign.EndLoading();

                    if (t.IsFaulted)
                    {
                        Log.Error("save clip failure, message: " + t.Exception.Message + ".");
                        return;
                    }

                    Audio newAudioInfo = t.Result;
                    SaveAudioSuccess(newAudioInfo, audioClipData, isSource, true);
                });
            }
            else
            {
                // A name or volume change alone saves only the audio info, and SaveAudioSuccess is
                // told not to redraw the waveform.
                _designCaseComponent.SaveAudioInfo(audioInfo);
                SaveAudioSuccess(audioInfo, audioClipData, isSource, false);
            }
        }

        private Tuple<AudioClip, float[]> CutAudioClip(AudioClipData audioClipData)
        {
            // Positions handed to AudioUtility are fractions of the total; e.g. total 10000, start
            // 2000, end 7000 gives 0.2 and 0.7.
            int totalTime = _totalCutTime;
            int startTime = _startCutTime;
            int endTime = _endCutTime;
            float startPos = startTime * 1f / totalTime;
            float endPos = endTime * 1f / totalTime;

            if (_isCutIn)
            {
                // Crop mode keeps the single span between the two positions.
                return AudioUtility.CutAudioClip(audioClipData, startPos, endPos);
            }

            // Remove mode keeps two spans, from 0 to start and from end to 1; with the example
            // above that is 0 to 0.2 and 0.7 to 1.
            var pointArray = new[]
            {
                Tuple.Create(0f, startPos),
                Tuple.Create(endPos, 1f),
            };
            return AudioUtility.CutAudioClip(audioClipData, pointArray);
        }

        /// <summary>
        /// Shared tail of every successful save: it registers the saved data, updates the bound
        /// audio and list, resets the cut editor to the saved audio and saves the case.
        /// </summary>
        private void SaveAudioSuccess(Audio audioInfo, AudioClipData audioClipData,
            bool isSource, bool ApplyWave)
        {
            _designAudioComponent.AddAudioData(audioInfo, audioClipData, isSource, true);
            if (isSource)
            {
                // When the saved audio is the bound one, the binding moves to the saved info so
                // main playback uses the edited version.
                _bindAudio = audioInfo;
                _procedureDesign.UIController.ToAudioView();
            }

            string audioID = audioInfo.audioID;
            // Any list entry with the same ID is removed before inserting at the front, so a
            // re-saved clip is never listed twice and the latest save comes first.
            _clipAudioList.RemoveAll(info => info.audioID == audioInfo.audioID);
            _clipAudioList.Insert(0, audioInfo);

            // Fade settings go back to their defaults before ResetCutAudio, whose ReapplyFade
            // reads them.
            _audioFade.ResetValue();
            // Reloads the cut editor from the just-saved audio, which also clears undo records and
            // the dirty flag.
            ResetCutAudio(audioID);

            _procedureDesign.SaveCaseOnly();

            // ApplyWave is false only when no samples changed, so the current waveform is left as
            // drawn.
            if (ApplyWave)
            {
                var rawImage = _procedureDesign.UIController.GetAudioRawImage();
                ApplyAudioWave(rawImage, audioID);
            }
        }

        /// <summary>
        /// Starts a fresh cut session on a clone of the audio, so name and volume edits do not
        /// touch the listed entry until it is saved.
        /// </summary>
        private void SetCutAudio(Audio audioInfo)
        {
            // The clone's length becomes the total, and the range covers the whole audio in crop
            // mode.
            int totalTime = audioInfo.time.GetStdTime();
            _cutAudio = audioInfo.Clone();
            _startCutTime = 0;
            _isCutIn = true;
            _endCutTime = totalTime;
            _totalCutTime = totalTime;
            _curCutTime = 0;
            // Moves the cut player back to the start together with the cut fields.
            _designAudioComponent.CutTime = 0;
        }

        private void ApplyAudioWave(RawImage rawImage, string audioID)
        {
            var audioData = _designAudioComponent.GetAudioClipData(audioID);
            var waveColor = AUD_TEX_WAVE_COLOR;
            var backColor = AUD_TEX_BG_COLOR;
            // Waveform drawing runs through UnityTask.Run rather than finishing inside this call.
            UnityTask.Run(() => AudioUtility.LoadAudioWaveform(audioData, rawImage, waveColor, backColor));
        }

        #endregion

        #region Public

        /// <summary>
        /// 导入音频文件信息
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="fileSize"></param>
        /// <param name="audioClip"></param>
        /// <param name="onCompleted"></param>
        public void ImportAudioOnly(FileInfo fileInfo, float fileSize, AudioClip audioClip, Action<bool> onCompleted)
        {
            // Copies the file in as an origin audio; the task result is null when the copy is
            // refused, which is reported as failure.
            _designCaseComponent.CopyAsOrgAudioTask(fileInfo, fileSize, audioClip.length).ContinueToForeground(t =>
            {
                if (t.IsFaulted)
                {
                    Log.Error("Import audio failure, message: " + t.Exception.Message + ".");
                    onCompleted?.Invoke(false);
                    return;
                }

                var audioInfo = t.Result;
                if (audioInfo == null)
                {
                    onCompleted?.Invoke(false);
                    return;
                }

                // The callback runs before the clip data is registered with the audio component.
                onCompleted?.Invoke(true);
                _designAudioComponent.AddAudioData(audioInfo, audioClip, false, false);
            });
        }

        /// <summary>
        /// Limits come from the constants and are compared in the units GetFileSize produces; the
        /// failing limit is shown in the dialog.
        /// </summary>
        private bool CheckAudioFileSize(float fileSize)
        {
            float minSize = _constantComponent.AudioMinSize;
            if (fileSize < minSize)
            {
                _uiComponent.ShowConfirmDialog(MessageType.ImportAudioFail01, minSize);
                return false;
            }

            float maxSize = _constantComponent.AudioMaxSize;
            if (fileSize > maxSize)
            {
                _uiComponent.ShowConfirmDialog(MessageType.ImportAudioFail02, maxSize);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Length is checked in the AudioClip.length units against the constant limits, with the
        /// failing limit shown in the dialog.
        /// </summary>
        private bool CheckAudioTime(float audioTime)
        {
            float minTime = _constantComponent.AudioMinTime;
            if (audioTime < minTime)
            {
                _uiComponent.ShowConfirmDialog(MessageType.ImportAudioFail03, minTime);
                return false;
            }

            float maxTime = _constantComponent.AudioMaxTime;
            if (audioTime > maxTime)
            {
                _uiComponent.ShowConfirmDialog(MessageType.ImportAudioFail04, maxTime);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取音频时间
        /// </summary>
        public void OnUpdate()
        {
            // Each frame, a playing main source pushes its time to the procedure without writing
            // it back to the player.
            if (_designAudioComponent.IsPlaying)
            {
                int curTime = _designAudioComponent.Time.GetStdTime();
                _procedureDesign.SetCurTime(curTime, false);
            }

            // Keeps cut playback inside the audio that would be kept, jumping whenever the play
            // head enters a removed part.
            if (_designAudioComponent.CutIsPlaying)
            {
                int curCutTime = _designAudioComponent.CutTime.GetStdTime();

                int startTime = _startCutTime;
                int endTime = _endCutTime;

                bool isEnd = false;

                if (_isCutIn)
                {
                    // Crop mode loops: e.g. range 2000 to 6000, a head at 6010 or at 1500 jumps
                    // back to 2000.
                    if (curCutTime >= endTime || curCutTime < startTime)
                    {
                        curCutTime = startTime;
                        isEnd = true;
                    }
                }
                else
                {
                    // Remove mode skips: e.g. removed range 2000 to 6000, a head at 2010 jumps to
                    // 6000 and plays on from there.
                    if (curCutTime > startTime && curCutTime < endTime)
                    {
                        curCutTime = endTime;
                        isEnd = true;
                    }
                }

                // isEnd is passed as applyTime, so the player position is written only on a jump;
                // otherwise only the UI is updated.
                SetAudioCurCutTime(curCutTime, isEnd);
            }
        }

        /// <summary>
        /// 初始化显示的音频,如果有当前Audio,累加到audio集合中
        /// </summary>
        /// <param name="curAudioContent"></param>
        /// <param name="audioContents"></param>
        public void InitAudios(AudioContent curAudioContent, AudioContent[] audioContents)
        {
            // Builds a fresh list each time from the case's audio contents, with an empty list for
            // null or empty input.
            _clipAudioList = audioContents.IsNullOrEmpty()
                ? new List<Audio>()
                : audioContents?.Select(audioContent => _designCaseComponent.GetAudio(audioContent)).ToList();

            //绑定当前Audio
            _bindAudio = null;
            if (curAudioContent != null)
            {
                var audioInfo = _designCaseComponent.GetAudio(curAudioContent);
                if (audioInfo == null)
                {
                    // A bound audio that can no longer be found leaves the case unbound and saved
                    // that way, after the user is told its name.
                    _uiComponent.ShowConfirmDialog(MessageType.CurAudioBeenDel, curAudioContent.audioName);
                    _procedureDesign.SaveCaseOnly();
                    return;
                }

                _bindAudio = audioInfo;
            }
        }

        /// <summary>
        /// 恢复音频记录
        /// </summary>
        /// <param name="records"></param>
        public void SetNewAudio((string audioID, Audio audioInfo)[] records)
        {
            // Swaps each held Audio for the instance in the records with the same ID, keeping list
            // order.
            if (_bindAudio != null)
            {
                // FirstOrDefault on a value tuple yields a default tuple, so an ID without a
                // record maps to a null audio.
                _bindAudio = records.FirstOrDefault(record => record.audioID == _bindAudio.audioID).audioInfo;
            }

            var newAudioList = new List<Audio>();
            foreach (Audio audio in _clipAudioList)
            {
                Audio newAudio = records.FirstOrDefault(record => record.audioID == audio.audioID).audioInfo;
                newAudioList.Add(newAudio);
            }

            _clipAudioList = newAudioList;
        }

        /// <summary>
        /// 进入音频编辑界面
        /// </summary>
        public void EnterAudioEdit()
        {
            var bindAudio = _bindAudio;
            if (bindAudio != null)
            {
                string audioID = bindAudio.audioID;

                // Already-loaded data is reused and only becomes the main source with the bound
                // volume.
                if (_designAudioComponent.IsLoaded(audioID))
                {
                    _designAudioComponent.SetSource(audioID, bindAudio.volume);
                    _procedureDesign.UIController.ToAudioView();
                    return;
                }

                LoadAudio(bindAudio.absolutePath, (success, audioClip) =>
                {
                    if (success)
                    {
                        // A freshly loaded clip is registered with the first flag true, the same
                        // flag pair used when binding.
                        _designAudioComponent.AddAudioData(bindAudio, audioClip, true, false);
                        _procedureDesign.UIController.ToAudioView();
                    }
                });
            }
            else
            {
                // Without a bound audio the view opens together with the list form so one can be
                // chosen.
                _procedureDesign.UIController.ToAudioView();
                _procedureDesign.UIController.OpenAudioListForm();
            }
        }

        /// <summary>
        /// 退出音频编辑界面
        /// </summary>
        public void ExitAudioEdit()
        {
            _designAudioComponent.ResetAudioSource();
        }

        /// <summary>
        /// 保存剪辑
        /// </summary>
        public void SaveCutAudio()
        {
            // Nothing is saved when no edit was made since the last reset or save.
            if (!_cutIsDirty)
            {
                return;
            }

            // A cut is needed only when the range is not the whole audio; e.g. start 0 and end
            // equal to the total means no cut.
            bool needCutAudio = _startCutTime > 0 || _endCutTime < _totalCutTime;

            // The saved clip must meet the same minimum length used for imports, not the smaller
            // cut-editor minimum, and failure is shown in float time.
            int minTime = _constantComponent.AudioMinTime.GetStdTime();
            if (!CheckSaveAudioTime(needCutAudio, minTime))
            {
                _uiComponent.ShowConfirmDialog(MessageType.SaveAudioFail01, minTime.GetFloatTime());
                return;
            }

            Audio needSaveAudio = _cutAudio;
            string audioID = needSaveAudio.audioID;

            // isSource tells the save path whether the bound audio must follow the saved result.
            bool isSource = _bindAudio?.audioID == needSaveAudio.audioID;
            var audioClipData = _designAudioComponent.GetAudioClipData(audioID);

            // Origin audios produce a new clip; clips are rewritten in place.
            if (needSaveAudio.isOrigin)
            {
                SaveOrgCutAudio(needCutAudio, needSaveAudio, audioClipData, isSource);
            }
            else
            {
                SaveClipCutAudio(needCutAudio, needSaveAudio, audioClipData, isSource);
            }
        }

        /// <summary>
        /// 重置剪辑
        /// </summary>
        /// <param name="audioID"></param>
        public void ResetCutAudio(string audioID = null)
        {
            // Without an ID the current cut audio is reset, so _cutAudio must then be set.
            if (string.IsNullOrEmpty(audioID))
            {
                audioID = _cutAudio.audioID;
            }

            // A saved clip in the case list takes priority over an origin audio with the same ID.
            var newCutAudio = _clipAudioList.FirstOrDefault(audio => audio.audioID == audioID)
                              ?? _designCaseComponent.GetOrgAudio(audioID);
            SetCutAudio(newCutAudio);

            var audioFade = _audioFade;
            // ResetValue runs as the middle step, so the old fade is removed from the samples
            // first and only the fade that ResetValue leaves set is applied again.
            ReapplyFade(audioID, audioFade, audioFade.ResetValue);

            SetCutAudioPlayOrPause(false);
            // Undo history is cleared after the reset because its records describe the previous
            // cut state.
            _audRecordContainer.ClearRecords();

            SetCutIsDirty(false);

            _procedureDesign.UIController.ReloadCutAudioView();
        }

        /// <summary>
        /// 进入音频编辑界面
        /// </summary>
        /// <param name="audioID"></param>
        /// <param name="onCompleted"></param>
        public void EnterCutAudio(string audioID, Action<bool> onCompleted)
        {
            // Lookup order matches ResetCutAudio: case clips first, then origin audios.
            var audioInfo = _clipAudioList.FirstOrDefault(audio => audio.audioID == audioID)
                            ?? _designCaseComponent.GetOrgAudio(audioID);
            if (audioInfo == null)
            {
                _uiComponent.ShowConfirmDialog(MessageType.NotFindAudio);
                return;
            }

            // Already-loaded data only needs to become the cut source with the audio's volume.
            if (_designAudioComponent.IsLoaded(audioID))
            {
                _designAudioComponent.SetCutSource(audioInfo.audioID, audioInfo.volume);
                OnSuccess(audioInfo);
                return;
            }

            //从本地查找音频文件
            LoadAudio(audioInfo.absolutePath, (success, audioClip) =>
            {
                if (success)
                {
                    // Registers a freshly loaded clip with the flag pair opposite to the binding
                    // path before opening the editor.
                    _designAudioComponent.AddAudioData(audioInfo, audioClip, false, true);
                    OnSuccess(audioInfo);
                }
            });

            return;

            // Main playback is paused before the cut session starts, and the waveform is drawn
            // once the cut form reports it is open.
            void OnSuccess(Audio p_audioInfo)
            {
                SetAudioPlayOrPause(false);
                SetCutAudio(p_audioInfo);

                _procedureDesign.UIController.OpenCutAudioForm(cutAudioForm =>
                {
                    ApplyAudioWave(cutAudioForm.AudioRawImg, audioID);
                });

                onCompleted?.Invoke(true);
            }
        }

        /// <summary>
        /// 退出剪辑界面
        /// </summary>
        public void ExitCutAudio()
        {
            // Leaving discards the cut audio and its undo history and switches back from the cut
            // form to the list form.
            void execute()
            {
                ClearCutAudio();

                _procedureDesign.UIController.OpenAudioListForm();
                _procedureDesign.UIController.CloseCutAudioForm();
            }

            // Unsaved edits require a confirmation; only confirming runs the exit.
            if (_cutIsDirty)
            {
                _uiComponent.ShowConfirmCancelDialog(MessageType.WhetherExitCutAudio, confirmAction: execute);
                return;
            }

            execute();
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public void RecordUndo()
        {
            // The container may be absent, in which case undo does nothing.
            _audRecordContainer?.Undo();
        }

        /// <summary>
        /// 恢复
        /// </summary>
        public void RecordRedo()
        {
            _audRecordContainer?.Redo();
        }

        /// <summary>
        /// 导入音频
        /// </summary>
        /// <param name="onCompleted"></param>
        public void ImportAudio(Action<bool> onCompleted)
        {
            string tipMessage = _localizationComponent.GetString("Other.Windows.DialogTitle.ImportAudio");
            // The file dialog is limited to the suffixes in Constant.AudioSuffixes; an empty path
            // means the user cancelled.
            string audioPath = FileDialogForWindows.OpenFileDialog(tipMessage, Constant.AudioSuffixes);

            if (string.IsNullOrEmpty(audioPath))
            {
                string message = _localizationComponent.GetString(MessageType.CancelImportAudio);
                TipShowForm.Instance.AddTipMessage(message);
                return;
            }

            string audioFileName = Path.GetFileName(audioPath);
            // A file whose name already exists as an origin audio is imported only after the user
            // confirms.
            if (_designCaseComponent.OrgAudioFileIsExist(audioFileName))
            {
                _uiComponent.ShowConfirmCancelDialog(MessageType.SameAudioName, audioFileName, Import);
                return;
            }

            Import();
            return;

            void Import()
            {
                var fileInfo = new FileInfo(audioPath);
                // File size is converted with GetFileSize before the size limits are checked.
                float fileSize = fileInfo.Length.GetFileSize();

                if (!CheckAudioFileSize(fileSize))
                {
                    onCompleted?.Invoke(false);
                    return;
                }

                // The file is loaded once here to read its length, and the same clip is then
                // handed to ImportAudioOnly.
                LoadAudio(audioPath, (success, audioClip) =>
                {
                    if (!success)
                    {
                        return;
                    }

                    if (!CheckAudioTime(audioClip.length))
                    {
                        return;
                    }

                    // The import loading message starts only after the load's own loading message
                    // has ended.
                    _procedureDesign.StartLoading(MessageType.IsImportAudio);
                    ImportAudioOnly(fileInfo, fileSize, audioClip, isSuccess =>
                    {
                        _procedureDesign.EndLoading();

                        onCompleted?.Invoke(isSuccess);

                        if (!isSuccess)
                        {                        
                            GameEntry.UIComponent.ShowConfirmDialog(MessageType.ImportAudioFail);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// 删除案例/原始音频
        /// </summary>
        /// <param name="audioID"></param>
        /// <param name="onCompleted"></param>
        public void DeleteAudio(string audioID, Action<bool> onCompleted)
        {
            // A null or empty ID is ignored without calling onCompleted.
            if (string.IsNullOrEmpty(audioID))
            {
                return;
            }

            //查找案例剪切音频
            var audioInfo = _clipAudioList.FirstOrDefault(a => a.audioID == audioID);
            if (audioInfo != null)
            {
                string audioName = audioInfo.name;
                _uiComponent.ShowConfirmCancelDialog(MessageType.WhetherDelClipAudio, audioName, ExecuteDel);
                return;
            }

            //查找案例原始音频
            audioInfo = _designCaseComponent.GetOrgAudio(audioID);
            if (audioInfo != null)
            {
                // The link count only chooses between two confirmation handlers; both delete the
                // origin and its loaded data.
                int linkCount = audioInfo.link;
                string audioName = audioInfo.name;

                // With no links the origin is deleted without checking the binding or saving the
                // case.
                if (linkCount == 0)
                {
                    _uiComponent.ShowConfirmCancelDialog(MessageType.WhetherDelOrgAudio, audioName, () =>
                    {
                        _designCaseComponent.DelAudio(audioID, audioInfo.absolutePath);
                        _designAudioComponent.RemoveAudio(audioID);
                        onCompleted?.Invoke(true);
                    });
                    return;
                }

                _uiComponent.ShowConfirmCancelDialog(MessageType.WhetherDelOrgAudio, audioName, () =>
                {
                    _designCaseComponent.DelAudio(audioID, audioInfo.absolutePath);
                    _designAudioComponent.RemoveAudio(audioID);

                    // With links, the origin may be the bound audio, so playback is paused, the
                    // binding cleared and the case saved.
                    if (audioID == _bindAudio?.audioID)
                    {
                        SetAudioPlayOrPause(false);
                        _bindAudio = null;
                        _procedureDesign.UIController.ToAudioView();
                        _procedureDesign.SaveCaseOnly();
                    }

                    onCompleted?.Invoke(true);
                });
            }

            return;

            void ExecuteDel()
            {
                // Removed by reference, using the instance found in the list above.
                _clipAudioList.Remove(audioInfo);
                _designCaseComponent.DelAudio(audioID, audioInfo.absolutePath);

                _designAudioComponent.RemoveAudio(audioID);

                // Deleting the bound clip also stops playback and leaves the case unbound.
                if (audioID == _bindAudio?.audioID)
                {
                    SetAudioPlayOrPause(false);
                    _bindAudio = null;
                    _procedureDesign.UIController.ToAudioView();
                }

                _procedureDesign.SaveCaseOnly();

                onCompleted?.Invoke(true);
            }
        }

        /// <summary>
        /// 绑定当前音频
        /// </summary>
        /// <param name="audioID"></param>
        /// <param name="onCompleted"></param>
        public void BindsAudio(string audioID, Action<bool> onCompleted)
        {
            // Binding the audio that is already bound is refused with a dialog and reported as
            // false.
            if (audioID == _bindAudio?.audioID)
            {
                _uiComponent.ShowConfirmDialog(MessageType.AlreadyBindAudio, _bindAudio.name);
                onCompleted?.Invoke(false);
                return;
            }

            // Case clips take priority over origin audios with the same ID.
            var audioInfo = _clipAudioList.FirstOrDefault(a => a.audioID == audioID)
                            ?? _designCaseComponent.GetOrgAudio(audioID);

            // Loaded data is reused; the binding changes and the case is saved at once.
            if (_designAudioComponent.IsLoaded(audioID))
            {
                _designAudioComponent.SetSource(audioID, audioInfo.volume);
                _bindAudio = audioInfo;

                _procedureDesign.UIController.ToAudioView();
                _procedureDesign.SaveCaseOnly();
                onCompleted?.Invoke(true);
                return;
            }

            LoadAudio(audioInfo.absolutePath, (success, audioClip) =>
            {
                // onCompleted always runs, reporting false when the load failed.
                bool isSuccess = false;
                if (success)
                {
                    isSuccess = true;
                    _designAudioComponent.AddAudioData(audioInfo, audioClip, true, false);
                    _bindAudio = audioInfo;

                    _procedureDesign.UIController.ToAudioView();
                    _procedureDesign.SaveCaseOnly();
                }

                onCompleted?.Invoke(isSuccess);
            });
        }

        /// <summary>
        /// 播放或暂停
        /// </summary>
        /// <param name="isPlay"></param>
        public void SetAudioPlayOrPause(bool isPlay)
        {
            // The player and its UI button change together, so the shown state follows every call.
            if (isPlay)
            {
                _designAudioComponent.Play();
            }
            else
            {
                _designAudioComponent.Pause();
            }

            _procedureDesign.UIController.SetAudioPlayOrPause(isPlay);
        }

        /// <summary>
        /// 播放或暂停剪切
        /// </summary>
        /// <param name="isPlay"></param>
        public void SetCutAudioPlayOrPause(bool isPlay)
        {
            // Cut-player version of SetAudioPlayOrPause, also used internally to stop cut playback
            // before resets.
            if (isPlay)
            {
                _designAudioComponent.PlayCut();
            }
            else
            {
                _designAudioComponent.PauseCut();
            }

            _procedureDesign.UIController.SetCutAudioPlayOrPause(isPlay);
        }

        /// <summary>
        /// 设置声音
        /// </summary>
        /// <param name="volume"></param>
        public void SetAudioVolume(float volume)
        {
            _designAudioComponent.SetVolume(volume);
            _procedureDesign.UIController.SetAudioVolume(volume);
        }

        /// <summary>
        /// 设置剪辑声音
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="isRecord"></param>
        public void SetCutAudioVolume(float volume, bool isRecord = false)
        {
            float curVolume = _cutAudio.volume;
            // Changes smaller than float epsilon are ignored, so repeated slider values add
            // neither dirty state nor undo records.
            if (Mathf.Abs(curVolume - volume) < Mathf.Epsilon) return;

            _cutAudio.volume = volume;
            _designAudioComponent.SetCutVolume(volume);

            _procedureDesign.UIController.SetCutAudioVolume(volume);
            SetCutIsDirty(true);

            // Callers pass isRecord false to change the value without adding to the undo history.
            if (isRecord)
            {
                var record = new SetCutAudioVolumeRecord(this, curVolume, volume);
                _audRecordContainer.Record(record);
            }
        }

        public void SetCutAudioName(string name, bool isRecord)
        {
            // Names are trimmed first; a blank name or the current name leaves everything
            // unchanged.
            name = name.Trim();

            var audioInfo = _cutAudio;
            if (string.IsNullOrWhiteSpace(name) || name == audioInfo.name) return;

            string curName = audioInfo.name;
            // Only the cloned cut audio is renamed; the listed entry changes on save.
            audioInfo.name = name;

            _procedureDesign.UIController.SetCutAudioName(name);
            SetCutIsDirty(true);

            if (isRecord)
            {
                var record = new SetCutAudNameRecord(this, curName, name);
                _audRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 设置播放时间
        /// </summary>
        /// <param name="time"></param>
        /// <param name="applyTime"></param>
        public void SetAudioCurTime(int time, bool applyTime = true)
        {
            // Without a bound audio there is no length to check against, so the call does nothing.
            if (_bindAudio == null)
            {
                return;
            }

            int totalTime = _bindAudio.time.GetStdTime();

            // A time past the end is clamped to the total and stops playback.
            bool IsEnd = time > totalTime;

            if (applyTime)
            {
                if (IsEnd)
                {
                    time = totalTime; //总时间

                    // The end is written twice, first just short of it and again after pausing, so
                    // the final position is set on a paused player.
                    _designAudioComponent.Time = (time - 5).GetFloatTime(); //内置播放器会有一次Update

                    SetAudioPlayOrPause(false);
                }

                _designAudioComponent.Time = time.GetFloatTime();
            }

            // The UI always gets the time, even when applyTime is false and the player is left
            // alone.
            _procedureDesign.UIController.SetAudioTime(time);
        }

        /// <summary>
        /// 设置播放时间
        /// </summary>
        /// <param name="curCutTime"></param>
        /// <param name="applyTime"></param>
        public void SetAudioCurCutTime(int curCutTime, bool applyTime)
        {
            if (applyTime)
            {
                // Re-calling PlayCut after moving the head keeps a playing cut source going from
                // the new position.
                _designAudioComponent.CutTime = curCutTime.GetFloatTime();

                if (_designAudioComponent.CutIsPlaying)
                {
                    _designAudioComponent.PlayCut();
                }
            }

            _procedureDesign.UIController.SetAudioCurCutTime(curCutTime);
        }

        /// <summary>
        /// 设置截取起始位置
        /// </summary>
        /// <param name="startCutTime"></param>
        /// <param name="isRecord"></param>
        public void SetStartCutTime(int startCutTime, bool isRecord = false)
        {
            // Nothing happens, not even an undo record, when the adjusted start equals the stored
            // one.
            if (CheckStartCutTime(ref startCutTime))
            {
                int curStartCutTime = _startCutTime;
                _startCutTime = startCutTime;

                //同步播放位置
                {
                    int curTime = startCutTime;
                    if (!_isCutIn)
                    {
                        // In remove mode playback jumps a preview interval ahead of the removed
                        // part; e.g. start 3000 and preview 2000 gives 1000, held at 0 or above.
                        curTime = startCutTime - _constantComponent.AudioPreviewInrTime.GetStdTime();
                        if (curTime < 0) curTime = 0;
                    }

                    SetAudioCurCutTime(curTime, true);
                }

                //处理截取范围外的淡入效果
                {
                    AudioFade fadeInfo = _audioFade;
                    // Only crop mode ties the fade-in to the start; in remove mode it stays
                    // anchored at 0.
                    if (_isCutIn && fadeInfo.IsFadeIn)
                    {
                        ReapplyFade(_cutAudio.audioID, fadeInfo, () => { UpdateFadeIn(fadeInfo); });
                    }
                }

                _procedureDesign.UIController.SetCutStartTime(startCutTime);
                SetCutIsDirty(true);

                if (isRecord)
                {
                    // The record keeps the old and adjusted new start, so undo and redo replay
                    // exact values.
                    var record = new SetStartCutTimeRecord(this, curStartCutTime, startCutTime);
                    _audRecordContainer.Record(record);
                }
            }
        }

        /// <summary>
        /// 设置截取结束位置
        /// </summary>
        /// <param name="endCutTime"></param>
        /// <param name="isRecord"></param>
        public void SetEndCutTime(int endCutTime, bool isRecord = false)
        {
            // Skipped entirely when the adjusted end equals the stored one.
            if (CheckEndCutTime(ref endCutTime))
            {
                int curEndCutTime = _endCutTime;
                _endCutTime = endCutTime;

                //同步播放位置
                {
                    int curTime = endCutTime;
                    if (_isCutIn)
                    {
                        // In crop mode playback jumps a preview interval before the end so the
                        // cut's end is heard; e.g. end 8000 and preview 2000 gives 6000, never
                        // before the start.
                        curTime = endCutTime - _constantComponent.AudioPreviewInrTime.GetStdTime();
                        if (curTime < _startCutTime) curTime = _startCutTime;
                    }

                    SetAudioCurCutTime(curTime, true);
                }

                //处理截取范围外的淡出效果
                {
                    AudioFade fadeInfo = _audioFade;
                    // Only crop mode ties the fade-out to the end; in remove mode it stays at the
                    // full length.
                    if (_isCutIn && fadeInfo.IsFadeOut)
                    {
                        ReapplyFade(_cutAudio.audioID, fadeInfo, () => { UpdateFadeOut(fadeInfo); });
                    }
                }

                _procedureDesign.UIController.SetCutEndTime(endCutTime);
                SetCutIsDirty(true);

                if (isRecord)
                {
                    var record = new SetEndCutTimeRecord(this, curEndCutTime, endCutTime);
                    _audRecordContainer.Record(record);
                }
            }
        }

        /// <summary>
        /// 设置截取模式
        /// </summary>
        /// <param name="isCutIn"></param>
        /// <param name="isRecord"></param>
        public void SetIsCutIn(bool isCutIn, bool isRecord)
        {
            // Places the play head for the new mode: at the start in crop mode, or a preview
            // interval before the removed part in remove mode.
            void updateCutTime(bool p_isCutIn, int p_startTime)
            {
                if (p_isCutIn)
                {
                    SetAudioCurCutTime(p_startTime, true);
                }
                else
                {
                    int cutTime = p_startTime - _constantComponent.AudioPreviewInrTime.GetStdTime();
                    if (cutTime < 0) cutTime = 0;
                    SetAudioCurCutTime(cutTime, true);
                }
            }

            // Fade positions depend on the mode, so an active fade is recomputed and redrawn after
            // the switch.
            void updateFade()
            {
                AudioFade fadeInfo = _audioFade;
                if (!fadeInfo.IsFadeIn && !fadeInfo.IsFadeOut)
                {
                    return;
                }

                ReapplyFade(_cutAudio.audioID, fadeInfo, () =>
                {
                    // 更新淡入淡出范围
                    if (fadeInfo.IsFadeIn)
                    {
                        UpdateFadeIn(fadeInfo);
                    }

                    if (fadeInfo.IsFadeOut)
                    {
                        UpdateFadeOut(fadeInfo);
                    }
                });
            }

            int minTime = _constantComponent.AudioMinCutTime.GetStdTime();
            int totalTime = _totalCutTime;

            int curStartTime = _startCutTime;
            int curEndTime = _endCutTime;

            // The range is first adjusted so the new mode keeps at least the minimum cut length.
            if (isCutIn)
            {
                LimitCutInTime(minTime, totalTime, ref curStartTime, ref curEndTime);
            }
            else
            {
                LimitCutOutTime(minTime, totalTime, ref curStartTime, ref curEndTime);
            }

            // Old mode and range are captured before the fields change, for the undo record.
            bool curIsCutIn = _isCutIn;
            int curStartCutTime = _startCutTime;
            int curEndCutTime = _endCutTime;

            // Fields are set before the helpers run because updateFade and the fade position
            // methods read them.
            _isCutIn = isCutIn;
            _startCutTime = curStartTime;
            _endCutTime = curEndTime;

            _procedureDesign.UIController.SetIsCutIn(isCutIn);
            _procedureDesign.UIController.SetCutStartTime(curStartTime);
            _procedureDesign.UIController.SetCutEndTime(curEndTime);

            updateCutTime(isCutIn, curStartTime);
            updateFade();
            SetCutIsDirty(true);

            if (isRecord)
            {
                // The record carries both the old and the adjusted range, so undo also reverses
                // the adjustment made by the limit methods.
                var record = new SetIsCutInRecord(this, curIsCutIn, isCutIn, curStartCutTime,
                    curStartTime, curEndCutTime, curEndTime);
                _audRecordContainer.Record(record);
            }
        }

        public void SetAudioFadeIn(bool isFadeIn, bool isRecord)
        {
            var fadeInfo = _audioFade;
            // The flag change happens inside ReapplyFade, so an old fade is removed before it is
            // turned off and a new one drawn after it is turned on.
            ReapplyFade(_cutAudio.audioID, fadeInfo, () =>
            {
                fadeInfo.IsFadeIn = isFadeIn;

                // Same positions as UpdateFadeIn: from the crop start, or from 0 in remove mode,
                // to start plus fade length, capped at the total.
                if (isFadeIn)
                {
                    int totalTime = _totalCutTime;
                    int startTime = _isCutIn ? _startCutTime : 0;
                    int curTime = Mathf.Min(startTime + fadeInfo.FadeInTime, totalTime);

                    float startPos = startTime * 1f / totalTime;
                    float endPos = curTime * 1f / totalTime;

                    fadeInfo.StartFadeIn = startPos;
                    fadeInfo.EndFadeIn = endPos;
                }
            });

            _procedureDesign.UIController.SetFadeIn(isFadeIn);
            SetCutIsDirty(true);

            if (isRecord)
            {
                // The old value is recorded as the opposite of the new one, so this expects a real
                // toggle.
                var record = new SetAudioFadeInRecord(this, !isFadeIn, isFadeIn);
                _audRecordContainer.Record(record);
            }
        }

        public void SetAudioFadeInTime(int fadeInTime, bool isRecord = false)
        {
            var audioFade = _audioFade;

            // An unchanged length returns early with no redraw or record.
            if (audioFade.FadeInTime == fadeInTime)
            {
                return;
            }

            int curFadeInTime = audioFade.FadeInTime;

            ReapplyFade(_cutAudio.audioID, audioFade, () =>
            {
                // The length is stored even while fade-in is off; positions are recomputed only
                // when it is on.
                audioFade.FadeInTime = fadeInTime;

                if (audioFade.IsFadeIn)
                {
                    int totalTime = _totalCutTime;
                    int startTime = _isCutIn ? _startCutTime : 0;
                    int curTime = Mathf.Min(startTime + audioFade.FadeInTime, totalTime);

                    float startPos = startTime * 1f / totalTime;
                    float endPos = curTime * 1f / totalTime;

                    audioFade.StartFadeIn = startPos;
                    audioFade.EndFadeIn = endPos;
                }
            });

            _procedureDesign.UIController.SetFadeInTime(fadeInTime);
            SetCutIsDirty(true);

            if (isRecord)
            {
                var record = new SetFadeInTimeRecord(this, curFadeInTime, fadeInTime);
                _audRecordContainer.Record(record);
            }
        }

        public void SetAudioFadeOut(bool isFadeOut, bool isRecord)
        {
            var audioFade = _audioFade;

            ReapplyFade(_cutAudio.audioID, audioFade, () =>
            {
                // Mirror of SetAudioFadeIn for the end of the audio, with the same
                // remove-then-apply order.
                audioFade.IsFadeOut = isFadeOut;

                if (isFadeOut)
                {
                    int totalTime = _totalCutTime;
                    // Positions follow UpdateFadeOut: ending at the crop end or the full length,
                    // starting fade length earlier but not below 0.
                    int endTime = _isCutIn ? _endCutTime : totalTime;
                    int curTime = Mathf.Max(endTime - audioFade.FadeOutTime, 0);

                    float startPos = curTime * 1f / totalTime;
                    float endPos = endTime * 1f / totalTime;

                    audioFade.StartFadeOut = startPos;
                    audioFade.EndFadeOut = endPos;
                }
            });

            _procedureDesign.UIController.SetFadeOut(isFadeOut);
            SetCutIsDirty(true);

            if (isRecord)
            {
                var record = new SetAudioFadeOutRecord(this, !isFadeOut, isFadeOut);
                _audRecordContainer.Record(record);
            }
        }

        public void SetAudioFadeOutTime(int fadeOutTime, bool isRecord = false)
        {
            var audioFade = _audioFade;

            // An unchanged length returns early with no redraw or record.
            if (audioFade.FadeOutTime == fadeOutTime)
            {
                return;
            }

            int curFadeOutTime = audioFade.FadeOutTime;

            ReapplyFade(_cutAudio.audioID, audioFade, () =>
            {
                audioFade.FadeOutTime = fadeOutTime;

                // Positions are recomputed only while fade-out is on; otherwise just the length is
                // kept.
                if (audioFade.IsFadeOut)
                {
                    int totalTime = _totalCutTime;
                    int endTime = _isCutIn ? _endCutTime : totalTime;
                    int curTime = Mathf.Max(endTime - audioFade.FadeOutTime, 0);

                    float startPos = curTime * 1f / totalTime;
                    float endPos = endTime * 1f / totalTime;

                    audioFade.StartFadeOut = startPos;
                    audioFade.EndFadeOut = endPos;
                }
            });

            _procedureDesign.UIController.SetFadeOutTime(fadeOutTime);
            SetCutIsDirty(true);

            if (isRecord)
            {
                var record = new SetFadeOutTimeRecord(this, curFadeOutTime, fadeOutTime);
                _audRecordContainer.Record(record);
            }
        }

        #endregion
        
        /// <summary>
        /// Coroutine that loads a clip through UnityWebRequestMultimedia and reports progress, then
        /// exactly one of onError or onCompleted.
        /// </summary>
        private static IEnumerator LoadAudioCor(string audioPath, Action<float> onProgress, Action<string> onError,
            Action<AudioClip> onCompleted)
        {
            onProgress?.Invoke(0f);
            // AudioType.UNKNOWN leaves the format choice to Unity; the using declaration disposes
            // the request when the coroutine ends.
            using var request = UnityWebRequestMultimedia.GetAudioClip(audioPath, AudioType.UNKNOWN);
            var operation = request.SendWebRequest();

            // Yields one frame per step while reporting the request's progress fraction.
            while (!operation.isDone)
            {
                onProgress?.Invoke(operation.progress);
                yield return null;
            }

            // Only a Success result reads the clip; every other result passes request.error to
            // onError.
            if (request.result == UnityWebRequest.Result.Success)
            {
                AudioClip audioClip = DownloadHandlerAudioClip.GetContent(request);
                onCompleted?.Invoke(audioClip);
            }
            else
            {
                onError?.Invoke(request.error);
            }
        }
    }
}
