/*
 * Plays back particle transforms streamed from a TransformDataCompressor, drawing them with GPU
 * instancing a fixed delay behind the newest sample. Init subscribes OnDataUpdated, which converts
 * each batch to InterpolationData and queues it with its timestamp. Update advances a clock, moves
 * samples from the queues into a From/To pair once the clock passes the next timestamp, and blends
 * each living particle between the two. Transforms go into 1023-slot matrix arrays, the most one
 * DrawMeshInstanced call accepts, and are drawn batch by batch. Init must run before any data
 * arrives, since it creates the queues and the subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleDataRenderer : MonoBehaviour
{
    /// <summary>
    /// Seconds that playback lags behind the newest received timestamp; OnDataUpdated subtracts it
    /// when it resyncs the clock.
    /// </summary>
    public float delay = 1.0f;
    public float maxDelay = 1.0f;
    Vector3 particleSize = new Vector3(1.0f, 1.0f, 1.0f);
    

    private TransformDataCompressor compressor;
    private bool unescaledtime;
    private bool initialized = false;
    private Matrix4x4[][] matrices;
    private Vector3 position;
    private Quaternion rotation;
    private Vector3 scale;

    private Mesh particleMesh;
    private Material particleMaterial;
    private float syncTime;

    //Struct que almacenará los datos de repro de las gotas.
    private struct InterpolationData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public bool isAlive;
    }
    
    /// <summary>
    /// Maximum instances per Graphics.DrawMeshInstanced call; the matrices buffer is split into
    /// chunks of this size.
    /// </summary>
    private const int RENDERER_LIMIT_SIZE = 1023;

    /// <summary>
    /// These two queues are filled and emptied together, so the Nth array always pairs with the Nth
    /// timestamp.
    /// </summary>
    private Queue<InterpolationData[]> dataQueue;
    private Queue<float> TimeStampsQueue;
    
    private struct InterpolationPackage //Estructura de una muestra
    {
        public InterpolationData[] InterpolationData;
        public float TimeStamp;

        /// <summary>
        /// The input is copied into a new array, so the package owns its own data.
        /// </summary>
        public InterpolationPackage(InterpolationData[] _interpolationData, float _timeStamp)
        {
            this.InterpolationData = new InterpolationData[_interpolationData.Length];
            Array.Copy(_interpolationData, this.InterpolationData, this.InterpolationData.Length);
            TimeStamp = _timeStamp;
        }

    }

    private InterpolationPackage FromPackage; //Guarda la primera muestra
    private InterpolationPackage ToPackage; //Guarda la segunda muestra
    
    private bool firstMessageReceived = false;

    //Variables internas
    private int particlesAlive;
    private int matricesArrayIndex;
    private float time;
    private float deltaTime;

    
    
    /// <summary>
    /// Runs once; later calls are ignored. Example: maxParticles 2500 gives ceil(2500 / 1023) = 3
    /// matrix arrays of 1023 slots, room for 3069 transforms.
    /// </summary>
    public void Init(TransformDataCompressor _dataCompressor, Mesh _particleMesh, Material _particleMaterial, int maxParticles, float particleDiameter, bool _unescaledTime)
    {
        if (!initialized)
        {
            compressor = _dataCompressor;
            particleMesh = _particleMesh;
            particleMaterial = _particleMaterial;
            dataQueue = new Queue<InterpolationData[]>();
            TimeStampsQueue = new Queue<float>();
            
            //Inicialización del buffer de las matrices
            matrices = new Matrix4x4[Mathf.CeilToInt(maxParticles / (float) RENDERER_LIMIT_SIZE)][];
            for(int i = 0; i < matrices.Length; i++) {
                matrices[i] = new Matrix4x4[RENDERER_LIMIT_SIZE];
            }

            // The diameter is halved before it becomes the uniform particleSize.
            particleDiameter /= 2;
            particleSize = new Vector3(particleDiameter, particleDiameter, particleDiameter);
            
            unescaledtime = _unescaledTime;
        
            compressor.OnDataUpdated += OnDataUpdated;
            
            initialized = true;
        }
    }
    

    /// <summary>
    /// Nulling both packages sends Update back to the start path, which waits for two queued
    /// samples.
    /// </summary>
    public void ClearData() //Limpia toda la información
    {
        dataQueue.Clear();
        TimeStampsQueue.Clear();
        FromPackage.InterpolationData = null;
        ToPackage.InterpolationData = null;
    }

    /// <summary>
    /// While true, Update stops advancing the clock and interpolating but keeps drawing the last
    /// computed matrices.
    /// </summary>
    public bool Pause { get; set; }

    private void OnDataUpdated(TransformDataCompressor.ProcessedTransformData[] _processedData, float _timeStamp)
    {
        if (!firstMessageReceived)
        {
            firstMessageReceived = true;
        }


        // Every message resets the playback clock to delay seconds before its own timestamp, for
        // example 12.0 with delay 1.0 gives 11.0, so frame-timing drift is corrected on each
        // arrival.
        syncTime = _timeStamp - delay;

        dataQueue.Enqueue(GetInterpolationData(_processedData));
        TimeStampsQueue.Enqueue(_timeStamp);
    }
    
    /// <summary>
    /// Scale arrives as one float and is expanded to a uniform vector; any state other than Alive
    /// counts as dead.
    /// </summary>
    private InterpolationData[] GetInterpolationData(TransformDataCompressor.ProcessedTransformData[] _transformDatas)
    {
        InterpolationData[] interpolationData = new InterpolationData[_transformDatas.Length];

        for (int i = 0; i < interpolationData.Length; i++)
        {
            interpolationData[i].position = _transformDatas[i].newPosition;
            interpolationData[i].rotation = _transformDatas[i].newRotation;
            interpolationData[i].scale = new Vector3(_transformDatas[i].newScale, _transformDatas[i].newScale, _transformDatas[i].newScale);
            interpolationData[i].isAlive = (_transformDatas[i].state == TransformDataCompressor.transformState.Alive);

        }
        
        return interpolationData;
    }

    private void Update()
    {
        if (firstMessageReceived)
        {
            if (!Pause)
            {
                // deltaTime measures the time since the current From/To pair was taken and is
                // reset to zero at each switch.
                if (unescaledtime)
                {
                    syncTime += Time.unscaledDeltaTime;
                    deltaTime += Time.unscaledDeltaTime;
                   
                    
                }
                else
                {
                    syncTime += Time.deltaTime;
                    deltaTime += Time.deltaTime;
                   
                }

                
                
                if (TimeStampsQueue.Count > 0)
                {
                    
                    // Start path: while there is no complete pair, two samples are taken at once,
                    // as soon as the clock reaches the oldest one and a second one is queued.
                    if ((syncTime >= TimeStampsQueue.Peek()) && (FromPackage.InterpolationData == null || ToPackage.InterpolationData == null) && TimeStampsQueue.Count >= 2)
                    {
                        //La primera vez que se mueve una muestra del pool al primerPaquete
                        deltaTime = 0.0f;
                        FromPackage = Dequeue();
                        ToPackage = Dequeue();
                    }else
                    if (syncTime >= TimeStampsQueue.Peek())
                    {
                        deltaTime = 0.0f;

                        FromPackage = ToPackage;
                        ToPackage = Dequeue();
                    }
                }




                if (FromPackage.InterpolationData != null)
                {
                    // Fraction of the way from From to To. Example: timestamps 10.0 and 10.5 with
                    // deltaTime 0.2 give 0.4. Vector3.Lerp and Quaternion.Slerp clamp it to 0..1,
                    // so when the next sample is late, particles rest at To.
                    time = deltaTime / (ToPackage.TimeStamp - FromPackage.TimeStamp);
                    particlesAlive = 0;
                    matricesArrayIndex = 0;

                    // From and To are read at the same index, so particles must keep their order
                    // between messages; whether a particle is alive comes from the From sample.
                    for (int i = 0; i < ToPackage.InterpolationData.Length; i++)
                    {
                        // Alive particles are packed densely: the 1500th alive particle (count
                        // 1499 before it) goes to array 1, slot 476.
                        matricesArrayIndex = particlesAlive / RENDERER_LIMIT_SIZE;

                        if (FromPackage.InterpolationData[i].isAlive)
                        {
                            position = Vector3.Lerp(FromPackage.InterpolationData[i].position,
                                ToPackage.InterpolationData[i].position, time);
                            // When the two rotations are far apart (absolute dot at or below 0.9),
                            // the target rotation is replaced by the source one, so the particle
                            // keeps its orientation instead of spinning; since To becomes From
                            // next, the replacement carries forward.
                            ToPackage.InterpolationData[i].rotation = (Math.Abs(Quaternion.Dot(FromPackage.InterpolationData[i].rotation, ToPackage.InterpolationData[i].rotation)) > 0.9f) ? ToPackage.InterpolationData[i].rotation : FromPackage.InterpolationData[i].rotation;
                            rotation = Quaternion.Slerp(FromPackage.InterpolationData[i].rotation,
                                ToPackage.InterpolationData[i].rotation, time);

                            scale = Vector3.Lerp(FromPackage.InterpolationData[i].scale, ToPackage.InterpolationData[i].scale, time);
                            matrices[matricesArrayIndex][particlesAlive - (matricesArrayIndex * RENDERER_LIMIT_SIZE)].SetTRS(position, rotation, scale);
               
                            particlesAlive++;
                        }
                    }

                    
                }
            }
            


            // Batches are drawn in order; with 1500 alive, the first call draws 1023 and the
            // second 477.
            if (particlesAlive > 0)
            {
                int particlesToDraw = particlesAlive;
                for (int i = 0; i <= matricesArrayIndex; i++)
                {
                    Graphics.DrawMeshInstanced(particleMesh, 0, particleMaterial, matrices[i], Math.Min(RENDERER_LIMIT_SIZE, particlesToDraw));
                    particlesToDraw = particlesToDraw - RENDERER_LIMIT_SIZE;
                }
            }
        }
        

    }

    /// <summary>
    /// Both queues are dequeued together so arrays and timestamps stay paired.
    /// </summary>
    private InterpolationPackage Dequeue()
    {
        return new InterpolationPackage(dataQueue.Dequeue(), TimeStampsQueue.Dequeue());
    }
    
    /// <summary>
    /// Unsubscribing keeps the compressor from calling into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (compressor != null)
        {
            compressor.OnDataUpdated -= OnDataUpdated;
        }
    }
}
