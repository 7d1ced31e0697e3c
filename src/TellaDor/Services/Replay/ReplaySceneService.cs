/*
 * Runs replay playback in a scene. Initialization reads the replay file header and then, spread
 * over several frames, one section per recorded object; each object is created from its registry
 * template and wrapped in a ReplayPlayerController keyed by instance id. When caching ends, the
 * controllers are finalized, the physics step is set to the recorded step and readiness is
 * announced. FixedUpdate then advances a clock, converts it to a frame index and has every
 * controller play that frame. Version v0 uses a constant step per frame, while v1 stores a total
 * real time and per-frame durations, so each version converts time to an index differently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Preconditions;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplaySceneService : MonoService, ISceneReplayService
    {
        [Inject] private DiContainer container;
        [Inject] private IOrchestrator orchestrator;
        [Inject] private IGameObjectCreationService gameObjectCreationService;
        [Inject] private ReplayFileManager replayFile;
        [Inject] private IRegistryService registryService;
        [Inject] private readonly SignalBus _signalBus;

#region Public Variables

        /// <summary>
        /// Backed by currentIndex, which the v0 clock, the v1 clock and every seek method all
        /// write.
        /// </summary>
        public int CurrentReplayIndex
        {
            get { return currentIndex; }
            private set { currentIndex = value; }
        }
        
        public SessionInfo CurrentReplayHeader => replayFile.Session;

        /// <summary>
        /// En simuMCC V1 no tendra ningun significado
        /// </summary>
        public float ReplayStep { get; private set; }

        /// <summary>
        /// En simuMCC V1 no tendra ningun significado
        /// </summary>
        public float CurrentReplayTime => currentTime;

        /// <summary>
        /// En simuMCC V1 no tendra ningun significado
        /// </summary>
        public float LastReplayTime => ReplayStep * LastReplayIndex;

        public float CurrentReplayNormalized => CurrentReplayIndex * 1f / LastReplayIndex; // Solo para la grabacion V0
        /// <summary>
        /// V1 progress as real elapsed time over total recorded time; for example, 30 s of 120 s
        /// gives 0.25.
        /// </summary>
        public float CurrentRealReplayNormalized => CurrentRealReplayTime * 1f / TotalSimuRealTime; // Diferente a la normalizacion de la grabacion V0, sera utilizado en la grabacion V1

        public int LastReplayIndex { get; private set; }

        /// <summary>
        /// Every assignment calls SetPause, even when the value does not change. That pauses or
        /// unpauses all controllers and fires the matching pause or play notifications.
        /// </summary>
        public bool IsPlaying
        {
            get { return isPlaying; }
            private set
            {
                isPlaying = value;
                SetPause();
            }
        }

        public float TotalSimuRealTime => _totalSimuRealTime;

        public float CurrentRealReplayTime => _currentRealReplayTime;

        public ReplayVersion ReplayVersion => replayFile.Version;

        #endregion

        private int currentIndex;
        private bool isPlaying = false;

        private readonly string logTag = "ReplayService";

        /// <summary>
        /// One controller per recorded object, keyed by the instance id read from the replay
        /// stream. Dictionary.Add throws if the stream repeats an id.
        /// </summary>
        private Dictionary<int, ReplayPlayerController> replayControllers =
            new Dictionary<int, ReplayPlayerController>();

        private const int firstStableIndex = 100;

        private float currentTime;
        private List<GameObject> _graphicVehicles;
        private float _totalSimuRealTime;
        private float _currentRealReplayTime;
        private float[] _frameDurations;
        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;
        public event ReplayProgress OnReplayProgress;
        public event System.Action OnReplayPause;
        public event System.Action OnReplayPlay;

        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            // Initialization stops with a failure event if a second instance exists or if the
            // replay file is not open.
            if (CheckInstance())
            {
                OnServiceFailed?.Invoke(this, 19, 1,
                    $"Service {ServiceName} has been instanced twice");
                return;
            }

            if (!replayFile.IsOpen)
            {
                if (ObjectUtil.IsNotNull(OnServiceFailed))
                {
                    OnServiceFailed.Invoke(this, 36,
                        6, "binary_reader_null");
                }

                return;
            }

            DeleteSceneReplayObjects();
            // Caching runs as a coroutine, so the service is not ready when this method returns;
            // callers must wait for OnServiceReady.
            StartCoroutine(CacheReplayFile());
            // When the orchestrator finishes loading, playback rewinds to frame 0.
            orchestrator.OnLoadComplete += OnOrchestratorLoaded;
        }

        private void DeleteSceneReplayObjects()
        {
            var replayObjects = FindObjectsOfType<Registry.RegistrableIdentity>();
            for (int i = 0; i < replayObjects.Length; i++)
            {
                // Objects whose name contains "Service" are skipped even when they are registered
                // for replay.
                if (!replayObjects[i].name.Contains("Service")
                    && replayObjects[i].IsRegistredOnType(Registry.RegistryType.Replay))
                {
                    // DestroyImmediate removes the objects in this frame, before the coroutine
                    // creates the new instances.
                    DestroyImmediate(replayObjects[i].gameObject, false);
                }
            }

            replayObjects = null;
        }

        public void OnExerciseEndInScene()
        {
        }

        public void FinalizeInScene()
        {
            Debug.Log($"Inicio ReplaySceneService.FinalizeInScene ({System.DateTime.Now})");
            // Stopping first pauses every controller through the IsPlaying setter; only then are
            // the controllers destroyed, the file closed and the orchestrator handler removed.
            StopReplay();
            foreach (var replayPlayer in replayControllers.Values)
            {
                replayPlayer.Destroy();
            }

            replayControllers.Clear();
            replayControllers = null;
            replayFile.CloseFile();
            orchestrator.OnLoadComplete -= OnOrchestratorLoaded;
            Debug.Log($"Fin ReplaySceneService.FinalizeInScene ({System.DateTime.Now})");
        }

        public void StartReplay(int index)
        {
            // Setting IsPlaying first unpauses the controllers and fires the play notifications,
            // and only then is the frame played.
            IsPlaying = true;
            GoToIndex(index);
        }

        /// <summary>
        /// Metodo utilizado para la implementacion de la repeticion V1 para que el tiempo y el porcentage de repeticion real queden correctamente
        /// </summary>
        /// <param name="normalizedTime"></param>
        public void StartReplay(float normalizedTime)
        {
            // Floors the normalized position into an index; for example, 0.5 with LastReplayIndex
            // 201 gives 100. The v0 clock is moved to match that index.
            currentIndex = Mathf.FloorToInt(LastReplayIndex * normalizedTime);
            currentTime = currentIndex * ReplayStep;
            if (replayFile.Version == ReplayVersion.v1)
            {
                // V1 also moves its real-time clock by the same proportion of the total recorded
                // time.
                _currentRealReplayTime = _totalSimuRealTime * normalizedTime;
            }

            StartReplay(currentIndex);
        }

        /// <summary>
        ///  Establece el estado de pausa del reply
        /// </summary>
        private void SetPause()
        {
            if (!IsPlaying)
            {
                foreach (var replayPlayer in replayControllers.Values)
                {
                    replayPlayer.Pause();
                }

                SendReplayPause();
            }
            else
            {
                foreach (var replayPlayer in replayControllers.Values)
                {
                    replayPlayer.Unpause();
                }

                SendReplayPlay();
            }
        }

        /// <summary>
        /// Public seek by time. The index comes from RealTimeToIndex, only the clock of the file's
        /// version moves, the controllers play the frame, and progress is reported using that
        /// version's normalization.
        /// </summary>
        public void GoToIndex(float time)
        {
            CurrentReplayIndex = RealTimeToIndex(time);
            if (replayFile.Version == ReplayVersion.v0)
            {
                currentTime = time;
            }
            if (replayFile.Version == ReplayVersion.v1)
            {
                _currentRealReplayTime = time;
            }
            GoToIndex(CurrentReplayIndex);
            if (replayFile.Version == ReplayVersion.v0 )
            {
                OnReplayProgress?.Invoke(CurrentReplayNormalized);
            }
            else if (replayFile.Version == ReplayVersion.v1)
            {
                OnReplayProgress?.Invoke(CurrentRealReplayNormalized);
            }
        }

        public void PauseReplay()
        {
            IsPlaying = false;
        }

        public void StopReplay()
        {
            IsPlaying = false;
        }

        public void SendReplayPause()
        {
            if (ObjectUtil.IsNotNull(OnReplayPause))
            {
                OnReplayPause();
            }

            if (ObjectUtil.IsNotNull(_signalBus))
            {
                _signalBus.Fire(new PauseReplaySignal());
            }
        }

        public void SendReplayPlay()
        {
            if (ObjectUtil.IsNotNull(OnReplayPlay))
            {
                OnReplayPlay();
            }

            if (ObjectUtil.IsNotNull(_signalBus))
            {
                _signalBus.Fire(new PlayReplaySignal());
            }
        }

        /// <summary>
        /// Seeks from a 0..1 position and calls RewindTo on each controller instead of Play. Unlike
        /// GoToIndex, it raises no progress event and does not change IsPlaying.
        /// </summary>
        public void RewindToIndex(float timeNormalized)
        {
            if (replayFile.Version == ReplayVersion.v0)
            {
                currentTime = MathUtils.Scale(timeNormalized, 0, 1, 0, LastReplayTime);
                CurrentReplayIndex = RealTimeToIndex(currentTime);
            }

            if (replayFile.Version == ReplayVersion.v1)
            {
                CurrentReplayIndex = RealTimeToIndex(MathUtils.Scale(timeNormalized, 0, 1, 0, _totalSimuRealTime));
                _currentRealReplayTime = timeNormalized * _totalSimuRealTime;
            }

            foreach (var replayPlayer in replayControllers.Values)
            {
                replayPlayer.RewindTo(CurrentReplayIndex);
            }
        }

        /// <summary>
        /// Plays one frame on every controller without moving either clock or reporting progress.
        /// </summary>
        private void GoToIndex(int index)
        {
            foreach (var replayPlayer in replayControllers.Values)
            {
                replayPlayer.Play(index);
            }
        }

        /// <summary>
        /// The header is read in this order: the step as a float, the last index as an int, and for
        /// v1 the total real time, a frame count and that many frame durations. Object sections
        /// follow until the end marker. Each section is an id string, an instance id, and whatever
        /// the ReplayPlayerController constructor reads from the same reader. If any template is
        /// missing, caching stops and FinishInitialization never runs.
        /// </summary>
        public IEnumerator CacheReplayFile()
        {
            Debug.Log($"{logTag} Caching Replay File");
            int pauseIndex = 0;
            var reader = replayFile.Reader;
            ReplayStep = reader.ReadSingle();
            LastReplayIndex = reader.ReadInt32();
            if (replayFile.Version == ReplayVersion.v1)
            {
                _totalSimuRealTime = BinaryStreamUtils.ReadFloat(reader);
                var frames = reader.ReadInt32();
                _frameDurations = new float[frames];
                for (int j = 0; j < frames; j++)
                {
                    _frameDurations[j] = BinaryStreamUtils.ReadFloat(reader);
                }
            }

            var replayID = reader.ReadString(); //replayID

            // The loop stops at the end marker. Each pass consumes one object's section from the
            // shared reader, so the controller's own reads decide where the next id string starts.
            while (ObjectUtil.IsNotNull(replayID) && replayID != "@EF")
            {
                var template = registryService.GetGameObjectByGUID(replayID, Registry.RegistryType.Replay);
                var instanceID = reader.ReadInt32();

                // Objects created before the failure stay in the scene, and the service never
                // becomes ready.
                if (ObjectUtil.IsNull(template))
                {
                    Debug.LogError($"{logTag} GameObject with replayID [{replayID}] not found");
                    OnServiceFailed?.Invoke(this, 36, 6, "replay_object_not_found");
                    yield break;
                }

                var newGameObject =
                    gameObjectCreationService.Create(template);

                newGameObject.GetComponent<Registry.RegistrableIdentity>().InstanceID = instanceID;
                // Each user vehicle builds a new list with the vehicle appended, and each
                // assignment fires OnGraphicVehicleReplay once.
                if (newGameObject.GetComponent<TellaDor.Vehicles.IUserVehicle>() != null)
                {
                    GraphicVehicles = (GraphicVehicles ?? new List<GameObject>()).Append(newGameObject).ToList();
                }

                replayControllers.Add(instanceID,
                    new ReplayPlayerController(newGameObject, container, reader, LastReplayIndex));

                // Yields one frame after every tenth object; with 25 objects, for example, it
                // yields after the 10th and the 20th.
                if ((++pauseIndex).IsMultipleOf(10))
                {
                    yield return null;
                }

                replayID = reader.ReadString(); //next replayID
            }

            yield return null;

            FinishInitialization();
        }

        public List<GameObject> GraphicVehicles
        {
            get { return _graphicVehicles; }
            set
            {
                _graphicVehicles = value;
                if (ObjectUtil.IsNotNull(OnGraphicVehicleReplay))
                {
                    OnGraphicVehicleReplay();
                }
            }
        }

        public event System.Action OnGraphicVehicleReplay;
        private void FinishInitialization()
        {
            foreach (var replayPlayer in replayControllers.Values)
            {
                replayPlayer.FinishInitialization();
            }

            // Physics then ticks at the recorded step, and that step is also what the v0 clock
            // adds on each FixedUpdate.
            Time.fixedDeltaTime = ReplayStep;
            IsServiceReady = true;

            OnServiceReady?.Invoke(this);
        }

        /// <summary>
        /// Al cargar el orchestrador la repeticion volvera al primer instante
        /// </summary>
        private void OnOrchestratorLoaded()
        {
            RewindToIndex(0); // Para que coja los datos del frame 0 que es el del estado inicial o default
            // En la reproduccion V1 el indice 0 sera el 1 del registro de datos
        }

        public GameObject GetReplayObjectById(int id)
        {
            // Throws KeyNotFoundException for an id that caching did not create.
            return replayControllers[id].ReplayGo;
        }

        public T FindReplayObjectOfType<T>() where T : UnityEngine.Object
        {
            // Searches the whole scene, not only the replay objects.
            return FindObjectOfType<T>();
        }

        /// <summary>
        /// Devuelve el porcentage actual del indice dentro del frame de su propio tiempo
        /// </summary>
        /// <returns></returns>
        public float GetPercentageFromCurrentIndex()
        {
            // Reports where currentTime sits between the start of the current frame and the next,
            // using the v0 constant step.
            var lastTime = CurrentReplayIndex * ReplayStep;
            var nextTime = lastTime + ReplayStep;

            return MathUtils.Scale(currentTime, lastTime, nextTime, 0, 1);
        }

        /// <summary>
        /// convierte un tiempo a su correspondiente index en el array de datos
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public int TimeToIndex(float time)
        {
            return RealTimeToIndex(time);
        }
        
        /// <summary>
        /// V0 maps time from 0..LastReplayTime onto 0..LastReplayIndex and truncates the result. V1
        /// adds up the frame durations and returns the first frame whose running total reaches the
        /// time. For example, with durations 0.04, 0.05, 0.04 a time of 0.08 gives index 1, and
        /// times past the total give the last frame. Any other version gives 0. The v1 scan starts
        /// from frame 0 on every call.
        /// </summary>
        private int RealTimeToIndex(float time)
        {
            if (replayFile.Version == ReplayVersion.v0)
            {
                return (int) MathUtils.Scale(time, 0, LastReplayTime, 0, LastReplayIndex);
            }

            if (replayFile.Version == ReplayVersion.v1)
            {
                float elapsedTime = 0;
                for (int i = 0; i < _frameDurations.Length; i++)
                {
                    elapsedTime += _frameDurations[i];
                    if (elapsedTime >= time)
                    {
                        return i;
                    }
                }

                return _frameDurations.Length-1;
            }

            return 0;
        }

        public float GetRealTimeCurrentPositionSlider(float timeNormalized)
        {
            // Converts a slider position to seconds on the timeline of the file's version. Any
            // other version gives 0.
            float sliderTime = 0;

            if (replayFile.Version == ReplayVersion.v0)
            {
                sliderTime = MathUtils.Scale(timeNormalized, 0, 1, 0, LastReplayTime);
            }
            else if (replayFile.Version == ReplayVersion.v1)
            {
                sliderTime = MathUtils.Scale(timeNormalized, 0, 1, 0, _totalSimuRealTime);
            }

            return sliderTime;
        }

        /// <summary>
        /// Es necesario recoger la diferencia de tiempo entre el tiempo de repeticion y el tiempo de replay Step para tener en cuenta esta diferencia ya que el frequncy de muestreo no seria
        /// de 25ms, al no ser del todo exacto el framerate de recogida de informacion y estos segundos de mas aplicarlos a todos los frames, nos resulta en que la simulacion se va desfasando dependiedo del 
        /// tiempo de simulacion y de RealTimeScale.
        /// </summary>
        private void FixedUpdate()
        {
            // Nothing advances until caching has finished and playback is on.
            if (!IsServiceReady || !IsPlaying) return;

            if (replayFile.Version == ReplayVersion.v0)
            {
                // Each tick adds the fixed step, which FinishInitialization set to ReplayStep, so
                // the index grows by about one frame per tick.
                this.currentTime += Time.fixedDeltaTime;
                CurrentReplayIndex = RealTimeToIndex(this.currentTime);
                // When the last index is reached, playback stops and the controllers pause, so the
                // final frame is not sent to them.
                if (CurrentReplayIndex >= LastReplayIndex)
                {
                    IsPlaying = false;
                    return;
                }
            }
            else if (replayFile.Version == ReplayVersion.v1)
            {
                // la version uno la simulacion tiene un tiempo real configurado y no genera informacion a 25 Hz fijos
                // ni tampoco tiene el deltatime debe rapasar su velocidad de simulacion
                _currentRealReplayTime += Time.unscaledDeltaTime;
                // The v1 clock is converted through the cumulative frame durations, so frames of
                // uneven length are each held for their recorded time.
                CurrentReplayIndex = RealTimeToIndex(_currentRealReplayTime);
                // Playback ends once the real clock passes the total recorded time.
                if (_currentRealReplayTime >= _totalSimuRealTime)
                {
                    IsPlaying = false;
                    return;
                }
            }

            GoToIndex(CurrentReplayIndex);
        }
    }
}
