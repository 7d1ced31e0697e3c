/*
 * Provides play, pause and scrub controls for a scene replay, along with a "current / total" time
 * label. Play starts the replay from the slider value and launches a coroutine that refreshes the
 * label and moves the slider once a second while the service reports playing. Dragging the slider
 * rewinds to its value and stops playback, clicking it pauses, and the service's progress event
 * also moves the slider and stops playback. The replay file's version decides which pair of times
 * is shown: v0 compares replay time with the last replay time, and v1 compares real time with the
 * total simulated real time.
 */
using System.Collections;
using TellaDor.Services;
using TellaDor.Services.Replay;
using UnityEngine;
using Zenject;

namespace TellaDor.HUD
{
    public class HCOM_Replay: AbstractHComponent
    {
        private HDES_Replay replayDescriptor;

        /// <summary>
        /// Uses the runtime type's full name as the id.
        /// </summary>
        public override string ComponentID => GetType().ToString();
        [Inject]
        private ISceneReplayService _sceneReplayService;
        [Inject]
        private ReplayFileManager replayFile;

        public override void ShowComponent(object screenData)
        {
            
        }

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);

            replayDescriptor = (HDES_Replay) descriptor;
            replayDescriptor.playButton.gameObject.SetActive(true);
            replayDescriptor.pauseButton.gameObject.SetActive(false);
            RefreshTime();

            _sceneReplayService.OnReplayProgress += HandleOnSceneReplayProgress;
            
            replayDescriptor.slider.OnChangeValue += OnChangeValueSlider;
            replayDescriptor.slider.OnClick += HandleOnClick;
            replayDescriptor.playButton.OnClickButton += OnClickPlayButton;
            replayDescriptor.pauseButton.OnClickButton += OnClickPauseButton;
        }

        private void HandleOnSceneReplayProgress(float normalized)
        {
            replayDescriptor.slider.normalizedValue = normalized;
            RefreshTimePositionSlider();
            // Every progress report ends by stopping the replay and showing the play button.
            OnClickPauseButton();
        }

        private void OnChangeValueSlider()
        {
            // Rewinds using the slider's raw value, not its normalized one.
            _sceneReplayService.RewindToIndex(replayDescriptor.slider.value);
            RefreshTimePositionSlider();
            
            OnClickPauseButton();
        }

        private void RefreshTimePositionSlider()
        {
            // For a version other than v0 or v1, the label is set to an empty string.
            string displayTextTimeSlider = "";
            if (replayFile.Version == ReplayVersion.v0)
            {
                displayTextTimeSlider = TimeUtils.GetTimeAsMMSString(_sceneReplayService.GetRealTimeCurrentPositionSlider(_sceneReplayService.CurrentReplayNormalized)) + " / " + TimeUtils.GetTimeAsMMSString(_sceneReplayService.LastReplayTime);
            }
            else if (replayFile.Version == ReplayVersion.v1)
            {
                displayTextTimeSlider = TimeUtils.GetTimeAsMMSString(_sceneReplayService.GetRealTimeCurrentPositionSlider(_sceneReplayService.CurrentRealReplayNormalized)) + " / " + TimeUtils.GetTimeAsMMSString(_sceneReplayService.TotalSimuRealTime);
            }
            
            replayDescriptor.replayTime.text = displayTextTimeSlider;
        }
        

        private void HandleOnClick()
        {
            // StartCoroutine runs the body up to its first yield at once, so if the replay was
            // playing, one refresh happens before PauseReplay is called.
            StartCoroutine(UpdateTime());
            _sceneReplayService.PauseReplay();
        }

        private void OnClickPlayButton()
        {
            _sceneReplayService.StartReplay(replayDescriptor.slider.value);
            replayDescriptor.playButton.gameObject.SetActive(false);
            replayDescriptor.pauseButton.gameObject.SetActive(true);
            StartCoroutine(UpdateTime());
        }

        private void OnClickPauseButton()
        {
            _sceneReplayService.StopReplay();
            replayDescriptor.playButton.gameObject.SetActive(true);
            replayDescriptor.pauseButton.gameObject.SetActive(false);
            
        }

        private IEnumerator UpdateTime()
        {
            // One WaitForSeconds is reused on every pass; the loop ends at the first check after
            // IsPlaying turns false.
            WaitForSeconds waitForSeconds = new WaitForSeconds(1);
            while (_sceneReplayService.IsPlaying)
            {
                RefreshTime();
                
                float sliderValue = 0f;
                // For versions other than v0 or v1, the slider is set to 0.
                if (replayFile.Version == ReplayVersion.v0)
                {
                    sliderValue = _sceneReplayService.CurrentReplayNormalized;
                }
                else if (replayFile.Version == ReplayVersion.v1)
                {
                    sliderValue = _sceneReplayService.CurrentRealReplayNormalized;
                }

                replayDescriptor.slider.value = sliderValue;
                yield return waitForSeconds;
            }
        }

        private void RefreshTime()
        {
            string displayTextTime = "";
            if (replayFile.Version == ReplayVersion.v0)
            {
                displayTextTime = TimeUtils.GetTimeAsMMSString(_sceneReplayService.CurrentReplayTime) + " / " + TimeUtils.GetTimeAsMMSString(_sceneReplayService.LastReplayTime);
            }
            else if (replayFile.Version == ReplayVersion.v1)
            {
                displayTextTime = TimeUtils.GetTimeAsMMSString(_sceneReplayService.CurrentRealReplayTime) + " / " + TimeUtils.GetTimeAsMMSString(_sceneReplayService.TotalSimuRealTime);
            }
            
            replayDescriptor.replayTime.text = displayTextTime;
        }

        private void OnDisable()
        {
            replayDescriptor.slider.OnChangeValue -= OnChangeValueSlider;
            replayDescriptor.playButton.OnClickButton -= OnClickPlayButton;
            replayDescriptor.slider.OnClick -= HandleOnClick;
            replayDescriptor.pauseButton.OnClickButton -= OnClickPauseButton;
            if (_sceneReplayService != null)
            {
                _sceneReplayService.OnReplayProgress -= HandleOnSceneReplayProgress;
            }
        }
    }
}
