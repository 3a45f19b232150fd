/*
 * A visual effect that EffectManager reuses. Awake collects the child particle systems, animators
 * and trail renderers and sorts the effect into particle, Dynamic (animators), mixed or unknown.
 * Play, Stop, PlayAnimation and QuickShow then act only on the groups that type covers.
 * EffectManager instantiates it, calls Init, shows it and lists it in ActivateEffects. Free takes
 * it out of that list and either parks it in FreeCache under pathCode or destroys it. With
 * AutoFree set, Update frees it once play is finished, and OnDestroy removes it from the manager's
 * lists.
 */
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.Builder;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Framework;

public class Effect : WorldEventAdaptor
{
    public readonly ulong ObjectID;
    /// <summary>
    /// Shared by every effect. Play and OnEnable take the canvas path only while this count is
    /// below 10.
    /// </summary>
    public static int DoFilterCount = 0;

    public bool KeepGyro { get; set; }

    /// <summary>
    /// Set in Awake to the forward direction of the first animator's transform, or of the first
    /// particle system's when there are no animators.
    /// </summary>
    public Vector3 GyroForward { get; set; }

    eEffectType m_effectType;

    public eEffectType EffectType
    {
        get => m_effectType;
        protected set => m_effectType = value;
    }

    /// <summary>
    /// The hash of the asset path, set by EffectManager after instantiation. It is the key of this
    /// effect's list in FreeCache.
    /// </summary>
    internal int pathCode;

    /// <summary>
    /// m_cache makes Free keep the effect for reuse instead of destroying it. m_cached is set when
    /// the effect first enters FreeCache and is never cleared.
    /// </summary>
    private bool m_cache;
    private bool m_cached;

    public Canvas Canvas
    {
        get => _canvas;
        set => _canvas = value;
    }

    private bool Cache
    {
        get => m_cache;
        set
        {
            m_cache = value;
        }
    }
    private bool Cached
    {
        get => m_cached;
        set
        {
            m_cached = value;
        }
    }
    /// <summary>
    /// Without AutoFree, Update never frees the effect, and only an explicit Free or Destroy ends
    /// it.
    /// </summary>
    private bool AutoFree;//only autoFree need use state machine.
    private bool AutoStop;
    /// <summary>
    /// Makes Play show the effect by enabling its Canvas, while DoFilterCount is under 10, instead
    /// of activating the GameObject.
    /// </summary>
    private bool DoFilter;
    
    private Canvas _canvas;

    private CapList<ParticleSystem> m_Particles;
    private CapList<ParticleSystem> Particles
    {
        get => m_Particles;
        set
        {
            m_Particles = value;
        }
    }

    private CapList<Animator> Animators;
    private CapList<TrailRenderer> trails;
    /// <summary>
    /// The local scale captured in Awake and restored on every Play.
    /// </summary>
    private Vector3 orgScale;
    /// <summary>
    /// Starts false, so a first QuickShow(false) returns at once and changes nothing.
    /// </summary>
    private bool quickShow;

    // use play to start particle
    public void Play()
    {
        // On the canvas path the GameObject's active state is left as it is; only the Canvas is
        // switched on.
        if (DoFilter && DoFilterCount < 10)
        {
            _canvas.enabled = true;
        }
        else
        {
            gameObject.SetActive(true);
        }

        //设置缩放，防止控制器的UI在预加载时与真实值不符
        transform.localScale = orgScale;

        // An Effect_Unknown matches no branch, so for it Play only shows the object and restores
        // the scale.
        if (EffectType == eEffectType.Effect_Particle)
        {
            Particles.SafeForEach((x) => { x.Play(); });
        }
        else if (EffectType == eEffectType.Effect_Dynamic)
        {
            Animators.SafeForEach((x) => { x.enabled = true; });
        }
        else if (EffectType == eEffectType.Effect_Miexed)
        {
            if (Particles.Count > 0)
            {
                Particles.SafeForEach((x) => { x.Play(); });
            }
            if (Animators.Count > 0)
            {
                Animators.SafeForEach((x) => { x.enabled = true; });
            }
        }
    }

    // use stop to stop particle
    public void Stop()
    {
        // Stop hides nothing. Disabled animators hold their current pose, and stopped particle
        // systems stop emitting.
        if (EffectType == eEffectType.Effect_Particle)
        {
            Particles.SafeForEach((x) => { x.Stop(); });
        }
        else if (EffectType == eEffectType.Effect_Dynamic)
        {
            Animators.SafeForEach((x) => { x.enabled = false; });
        }
        else if (EffectType == eEffectType.Effect_Miexed)
        {
            if (Particles.Count > 0)
            {
                Particles.SafeForEach((x) => { x.Stop(); });
            }
            if (Animators.Count > 0)
            {
                Animators.SafeForEach((x) => { x.enabled = false; });
            }
        }
    }

    /// <summary>
    /// or just for dynamic effect.
    /// </summary>
    /// <param name="stateName"></param>
    public void PlayAnimation(string stateName, float speed = 1)
    {
        // Particle-only effects ignore this. Every animator is sent to the state of that name.
        if (EffectType == eEffectType.Effect_Dynamic || EffectType == eEffectType.Effect_Miexed)
        {
            Animators.SafeForEach((x) => { x.Play(stateName); });
        }
    }

    /// <summary>
    /// Shows or hides the child objects that hold the components, not the effect's root. When
    /// hiding a Dynamic or mixed effect, the trails stop emitting; showing it again leaves their
    /// emission off.
    /// </summary>
    public void QuickShow(bool show)
    {
        if (quickShow == show) return;
        quickShow = show;

        if (EffectType == eEffectType.Effect_Particle)
        {
            Particles.SafeForEach((x) => { x.gameObject.SetActive(show); });
        }
        else if (EffectType == eEffectType.Effect_Dynamic)
        {
            Animators.SafeForEach((x) => { x.gameObject.SetActive(show); });
            if (!show)
            {
                trails.SafeForEach(x => x.emitting = false);
            }
        }
        else if (EffectType == eEffectType.Effect_Miexed)
        {
            Animators.SafeForEach((x) => { x.gameObject.SetActive(show); });
            if (!show)
            {
                trails.SafeForEach(x => x.emitting = false);
            }
            Particles.SafeForEach((x) => { x.gameObject.SetActive(show); });
        }
    }

    /// <summary>
    /// free the effect, use it carefully. Call it if you are sure that you need this out.
    /// </summary>
    public void Free()
    {
        // Taken out of the active list first, whether the effect is then cached or destroyed.
        EffectManager.ActivateEffects.Remove(this);

        if (Cache)
        {
            Cached = true;
            // Particle time goes back to 0 so a reused effect starts from the beginning.
            Particles.SafeForEach((x) => { x.time = 0; });
            // Particle and mixed effects deactivate the whole object. Dynamic and unknown ones
            // hide only their animators' objects, which leaves the root active.
            if (EffectType == eEffectType.Effect_Miexed || EffectType == eEffectType.Effect_Particle)
            {
                gameObject.SetActive(false);
            }
            else
            {
                foreach (var Animator in Animators)
                {
                    Animator.gameObject.SetActive(false);
                }
            }

            if (_canvas != null) _canvas.enabled = false;
            // Parked under EffectRoot at the world origin. SetParent with false keeps the local
            // values rather than the world pose.
            transform.SetParent(EffectRoot.Instance.transform, false);
            transform.position = Vector3.zero;
            // The first free instance of a path creates that path's list; later ones join it.
            if (EffectManager.FreeCache.TryGetValue(pathCode, out CapList<Effect> effects))
            {
                effects.Add(this);
            }
            else
            {
                CapList<Effect> tempEffects = new CapList<Effect>();
                tempEffects.Add(this);
                EffectManager.FreeCache.Add(pathCode, tempEffects);
            }
        }
        else
        {
            // Destroy runs OnDestroy, which removes the effect from the lists again.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called by EffectManager before a new instance is first shown: gets the Canvas it sorts
    /// with, which Awake only looks for when filtering.
    /// </summary>
    internal void OnStart()
    {
        if (_canvas == null)
            _canvas = gameObject.GetOrAddComponent<Canvas>();
    }

    /// <summary>
    /// EffectManager calls this right after instantiation, before the effect is shown or handed to
    /// a caller.
    /// </summary>
    internal void Init(bool cache, bool autoFree, bool doFilter, bool autoStop)
    {
        Cache = cache;
        AutoFree = autoFree;
        DoFilter = doFilter;
        AutoStop = autoStop;
        // Adds the Canvas that filtered play toggles, unless one is already held.
        if (DoFilter && _canvas == null)
            _canvas = gameObject.GetOrAddComponent<Canvas>();
    }

    protected override void Awake()
    {
        // The scale is captured before any Play changes it.
        orgScale = transform.localScale;
        Particles = new CapList<ParticleSystem>(transform.GetComponentsInChildren<ParticleSystem>());
        Animators = new CapList<Animator>(transform.GetComponentsInChildren<Animator>());
        trails = new CapList<TrailRenderer>(transform.GetComponentsInChildren<TrailRenderer>());

        // Mixed requires both particles and animators. Trails alone do not count, so an object
        // with only trails is unknown, logs a warning and skips the setup below.
        if (Particles.Count > 0 && Animators.Count > 0)
        {
            EffectType = eEffectType.Effect_Miexed;
        }
        else if (Particles.Count > 0)
        {
            EffectType = eEffectType.Effect_Particle;
        }
        else if (Animators.Count > 0)
        {
            EffectType = eEffectType.Effect_Dynamic;
        }
        else
        {
            EffectType = eEffectType.Effect_Unknown;
            Debug.LogWarning("Prefab effect file already destroyed:" + transform.name);
            return;
        }
        if (Animators.Count > 0)
            GyroForward = Animators[0].transform.forward;
        else if (Particles.Count > 0)
            GyroForward = Particles[0].transform.forward;


        if (DoFilter)
        {
            _canvas = GetComponent<Canvas>();
            if (_canvas == null)
                _canvas = gameObject.GetOrAddComponent<Canvas>();
        }
    }

    protected override void OnEnable()
    {
        // Outside filtered play the effect renders through its GameObject, so its Canvas, if it
        // has one, is switched off on each enable.
        if (!DoFilter || DoFilterCount >= 10)
        {
            if (_canvas != null) _canvas.enabled = false;
            gameObject.SetActive(true);
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void Update()
    {
        // With AutoFree, the effect is freed when AutoStop is set and a full cycle is done, or
        // when every particle system has stopped. The stopped check needs at least one particle
        // system.
        if (AutoFree && ((AutoStop && CheckCycleDone()) || CheckLifeTime()))//play finished
        {
            if (Cache)
            {
                Free();
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    protected override void OnDestroy()
    {
        // Cached means the effect has been in the free cache; it may have been reused since.
        if (Cached)
        {
            EffectManager.FreeCache[pathCode].Remove(this); //destroy from cache table
            EffectManager.ActivateEffects.Remove(this);
        }
        else
        {
            EffectManager.ActivateEffects.Remove(this); //destroy form activate lists
        }

        Cache = false;

        base.OnDestroy();
    }

    /// <summary>
    /// The particles' life is over once every one of them has stopped playing.
    /// </summary>
    bool CheckLifeTime()
    {
        // An effect with no particle systems never counts as over here.
        return Particles.Count > 0 && Particles.TrueForAll(x => !x.isPlaying);
    }

    /// <summary>
    /// A particle system counts as done once its time reaches main.duration. An animator counts as
    /// done once its layer 0 state reaches normalized time 1, which a looping state does at the end
    /// of its first loop. Trails count as done once none is emitting. Effect_Unknown always counts
    /// as done.
    /// </summary>
    bool CheckCycleDone()
    {
        if (EffectType == eEffectType.Effect_Miexed)
        {
            return (Particles.TrueForAll(x => x.time >= x.main.duration) &&
                   (Animators.TrueForAll(x => x.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) &&
                   (trails.TrueForAll(x => !x.emitting))));
        }
        else if (EffectType == eEffectType.Effect_Particle)
        {
            return Particles.TrueForAll(x => x.time >= x.main.duration);
        }
        else if (EffectType == eEffectType.Effect_Dynamic)
        {
            return Animators.TrueForAll(x => x.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) && (trails.TrueForAll(x => !x.emitting));
        }
        else
        {
            return true;
        }
    }
}
