/*
 * Captures the value of one audio cut or fade setting before and after an edit, with one sealed
 * class per setting. Undo writes the earlier value back through the matching AudioController
 * setter, and Redo writes the later one. Every write passes false as the second argument. A record
 * restores only its own setting, so all other settings keep whatever earlier or later records
 * left. OnRemove has nothing to release, and OnException only logs the message through the
 * framework's Log.Error.
 */
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// Record of set cut 'audio volume'.
    /// </summary>
    public sealed class SetCutAudioVolumeRecord : IRecord
    {
        /// <summary>
        /// Controller that receives the restored value. It is used without a null check, so it must
        /// still be valid whenever Undo or Redo runs.
        /// </summary>
        private readonly AudioController _audioController;
        /// <summary>
        /// Value before the edit; Undo writes it back.
        /// </summary>
        private readonly float _preVolume;
        /// <summary>
        /// Value after the edit. Redo writes it back, so a redo that follows an undo lands on the
        /// same value as the original edit.
        /// </summary>
        private readonly float _postVolume;
        
        /// <summary>
        /// Both values are passed in and nothing is read from the controller, so the caller must
        /// capture preVolume before it applies the change.
        /// </summary>
        public SetCutAudioVolumeRecord(AudioController audioController, float preVolume, float postVolume)
        {
            _audioController = audioController;
            _preVolume = preVolume;
            _postVolume = postVolume;
        }

        public void Undo()
        {
            _audioController.SetCutAudioVolume(_preVolume, false);
        }

        public void Redo()
        {
            _audioController.SetCutAudioVolume(_postVolume, false);
        }

        /// <summary>
        /// Nothing to release: the record holds only the controller reference and its own copies of
        /// the values.
        /// </summary>
        public void OnRemove()
        {
            
        }

        /// <summary>
        /// Logs ex.Message only, so the stack trace is lost, and nothing is rolled back here.
        /// </summary>
        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set audio volume in record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'audio name'.
    /// </summary>
    public sealed class SetCutAudNameRecord : IRecord
    {
        private readonly AudioController _audioController;
        /// <summary>
        /// Names are kept as given, so a null name is restored as null.
        /// </summary>
        private readonly string _preName;
        private readonly string _postName;
        
        public SetCutAudNameRecord(AudioController audioController, string preName, string postName)
        {
            _audioController = audioController;
            _preName = preName;
            _postName = postName;
        }

        public void Undo()
        {
            _audioController.SetCutAudioName(_preName, false);
        }

        public void Redo()
        {
            _audioController.SetCutAudioName(_postName, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set cut aud name record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'start cut time'.
    /// </summary>
    public sealed class SetStartCutTimeRecord : IRecord
    {
        private readonly AudioController _audioController;
        /// <summary>
        /// Cut times are ints, while the volume is a float; both are handed to the controller
        /// unchanged.
        /// </summary>
        private readonly int _preTime;
        private readonly int _postTime;
        
        public SetStartCutTimeRecord(AudioController audioController, int preTime, int postTime)
        {
            _audioController = audioController;
            _preTime = preTime;
            _postTime = postTime;
        }

        public void Undo()
        {
            _audioController.SetStartCutTime(_preTime, false);
        }

        public void Redo()
        {
            _audioController.SetStartCutTime(_postTime, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set start cut time record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'end cut time'.
    /// </summary>
    public sealed class SetEndCutTimeRecord : IRecord
    {
        private readonly AudioController _audioController;
        private readonly int _preTime;
        private readonly int _postTime;
        
        /// <summary>
        /// Start and end are separate records, so each trim of one edge is its own undo step.
        /// </summary>
        public SetEndCutTimeRecord(AudioController audioController, int preTime, int postTime)
        {
            _audioController = audioController;
            _preTime = preTime;
            _postTime = postTime;
        }

        public void Undo()
        {
            _audioController.SetEndCutTime(_preTime, false);
        }

        public void Redo()
        {
            _audioController.SetEndCutTime(_postTime, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set end cut time record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'is cut in'.
    /// </summary>
    public sealed class SetIsCutInRecord : IRecord
    {
        private readonly AudioController _audioController;
        private readonly bool _preIsIn;
        private readonly bool _postIsIn;
        /// <summary>
        /// The start and end times are stored next to the flag, so one undo step restores all three
        /// values together.
        /// </summary>
        private readonly int _preStartTime;
        private readonly int _postStartTime;
        private readonly int _preEndTime;
        private readonly int _postEndTime;
        
        public SetIsCutInRecord(AudioController audioController, 
            bool preIsIn, bool postIsIn,
            int preStartTime, int postStartTime,
            int preEndTime, int postEndTime)
        {
            _audioController = audioController;
            _preIsIn = preIsIn;
            _postIsIn = postIsIn;
            _preStartTime = preStartTime;
            _postStartTime = postStartTime;
            _preEndTime = preEndTime;
            _postEndTime = postEndTime;
        }

        public void Undo()
        {
            // The order is the flag first, then start time, then end time, and Redo uses the same
            // order. The recorded times are therefore the last values written, after whatever the
            // flag setter does.
            _audioController.SetIsCutIn(_preIsIn, false);
            _audioController.SetStartCutTime(_preStartTime, false);
            _audioController.SetEndCutTime(_preEndTime, false);
        }

        public void Redo()
        {
            _audioController.SetIsCutIn(_postIsIn, false);
            _audioController.SetStartCutTime(_postStartTime, false);
            _audioController.SetEndCutTime(_postEndTime, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set is cut in record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'fade in'.
    /// </summary>
    public sealed class SetAudioFadeInRecord : IRecord
    {
        private readonly AudioController _audioController;
        /// <summary>
        /// Only the on/off state is kept here. The fade length has its own SetFadeInTimeRecord, so
        /// toggling a fade and changing its length are separate undo steps.
        /// </summary>
        private readonly bool _preIsFadeIn;
        private readonly bool _postIsFadeIn;
        
        public SetAudioFadeInRecord(AudioController audioController, bool preIsFadeIn, bool postIsFadeIn)
        {
            _audioController = audioController;
            _preIsFadeIn = preIsFadeIn;
            _postIsFadeIn = postIsFadeIn;
        }

        public void Undo()
        {
            _audioController.SetAudioFadeIn(_preIsFadeIn, false);
        }

        public void Redo()
        {
            _audioController.SetAudioFadeIn(_postIsFadeIn, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set audio fade in record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'fade in time'.
    /// </summary>
    public sealed class SetFadeInTimeRecord : IRecord
    {
        private readonly AudioController _audioController;
        /// <summary>
        /// Fade lengths are ints, like the cut times, and are passed through unchanged.
        /// </summary>
        private readonly int _preFadeInTime;
        private readonly int _postFadeInTime;
        
        public SetFadeInTimeRecord(AudioController audioController, int preFadeInTime, int postFadeInTime)
        {
            _audioController = audioController;
            _preFadeInTime = preFadeInTime;
            _postFadeInTime = postFadeInTime;
        }

        public void Undo()
        {
            _audioController.SetAudioFadeInTime(_preFadeInTime, false);
        }

        public void Redo()
        {
            _audioController.SetAudioFadeInTime(_postFadeInTime, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set audio fade in time record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'fade out'.
    /// </summary>
    public sealed class SetAudioFadeOutRecord : IRecord
    {
        private readonly AudioController _audioController;
        /// <summary>
        /// Mirror of the fade-in toggle for the fade-out side; it does not touch the fade-out
        /// length.
        /// </summary>
        private readonly bool _preIsFadeOut;
        private readonly bool _postIsFadeOut;
        
        public SetAudioFadeOutRecord(AudioController audioController, bool preIsFadeOut, bool postIsFadeOut)
        {
            _audioController = audioController;
            _preIsFadeOut = preIsFadeOut;
            _postIsFadeOut = postIsFadeOut;
        }

        public void Undo()
        {
            _audioController.SetAudioFadeOut(_preIsFadeOut, false);
        }

        public void Redo()
        {
            _audioController.SetAudioFadeOut(_postIsFadeOut, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set audio fade out record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Record of set cut 'fade out time'.
    /// </summary>
    public sealed class SetFadeOutTimeRecord : IRecord
    {
        private readonly AudioController _audioController;
        /// <summary>
        /// Pairs with SetAudioFadeOutRecord in the same way SetFadeInTimeRecord pairs with the
        /// fade-in toggle.
        /// </summary>
        private readonly int _preFadeOutTime;
        private readonly int _postFadeOutTime;
        
        public SetFadeOutTimeRecord(AudioController audioController, int preFadeOutTime, int postFadeOutTime)
        {
            _audioController = audioController;
            _preFadeOutTime = preFadeOutTime;
            _postFadeOutTime = postFadeOutTime;
        }

        public void Undo()
        {
            _audioController.SetAudioFadeOutTime(_preFadeOutTime, false);
        }

        public void Redo()
        {
            _audioController.SetAudioFadeOutTime(_postFadeOutTime, false);
        }

        public void OnRemove()
        {
            
        }

        public void OnException(System.Exception ex)
        {
            Log.Error($"Execute 'set audio fade out time record' failure, message: '{ex.Message}'.");
        }
    }
}
