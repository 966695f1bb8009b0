/*
 * Runs a level as a chain of timed turn phases and scores it at the end. Each phase's time comes
 * from timerPhases, indexed by phase and shortened by level. Update counts down while _timeElapsed
 * is set and calls NextPhase at zero. NextPhase advances the phase, raises OnChangePhase and
 * restarts the timer. After End, the phase becomes Calc, and CalculateScoreRoutine totals the
 * selected chest items against the threshold set by SetScoreLevel. Separately, RenderNpcBanner
 * builds an inert copy of a tapped character on the "BannerChar" layer and reports its position
 * through OnRenderNpc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SINGLETON
/// </summary>

public class LevelManager : Singleton<LevelManager>
{
    /// <summary>
    /// The order of these values matters. Their integer value indexes timerPhases, and NextPhase
    /// steps forward by adding 1.
    /// </summary>
    public enum TurnPhase
    {
        None,
        Awake,
        Start,
        End,
        Calc
    }

    public event System.EventHandler<TurnPhase> OnChangePhase;
    public event System.EventHandler<Vector3> OnRenderNpc;

    [SerializeField]
    private UI_TimerBar timerBar;
    [SerializeField]
    private float[] timerPhases;
    public float _timerLeft;
    [SerializeField] private bool _timeElapsed;
    
    // Banner
    private GameObject _renderNpcBannerObject;
    private int totalScore;
    public LfChest lfChest;
    public Dictionary<int, int> scoreLevel;

    public int actualLevel;
    public TurnPhase actualTurn;

    // --------------------------------------------------------- MonoBehaviour
    void Awake()
    {
        base.Awake();
        Init();
    }

    // --------------------------------------------------------- PUBLIC METHODS
    void Init()
    {
        actualTurn = TurnPhase.None;
        lfChest = new LfChest();

        _timerLeft = timerPhases[(int)actualTurn];

        scoreLevel = new Dictionary<int, int>();

        timerBar = FindObjectOfType<UI_TimerBar>();

        actualLevel = Singleton<GameManager>.Instance.actualLevel;

        SetTimer();

        // Clearing the events drops any handler added before this Awake, so listeners must
        // subscribe later, for example in Start.
        OnChangePhase = null;
        OnRenderNpc = null;
    }

    void Update()
    {
        // UpdaTimer
        if (_timeElapsed)
        {
            _timerLeft -= Time.deltaTime;
            // The display shows whole seconds, so 2.6 left shows as 3.
            timerBar.SetTextSeconds(Mathf.RoundToInt(_timerLeft));

            if (_timerLeft <= 0)
            {
                Debug.Log("Next phase");
                // The flag is cleared before NextPhase so that NextPhase can set it again for the
                // next phase.
                _timeElapsed = false;
                NextPhase();
            }
        }
    }

    #region Timer

    public void TimeHasElapsed()
    {
        _timeElapsed = true;
    }

    #endregion

    #region Score

    public void SetScoreLevel(int nObjects)
    {
        // The threshold is 10 for one object and (n - 1) * 10 otherwise, so 4 objects need 30
        // points. Dictionary.Add throws if this level already has an entry.
        scoreLevel.Add(actualLevel, nObjects == 1 ? 10 : (nObjects-1) * 10);
    }

    public void CalcScore()
    {
        // Stops the countdown so Update cannot call NextPhase again while scoring runs.
        _timeElapsed = false;
        StartCoroutine(CalculateScoreRoutine());
    }

    #endregion

    #region Npc Banner
    
    public void RenderNpcBanner(GameObject objectToClone, string lostName)
    {
        DestroyRendererNpc();
        // The banner camera is placed next to this spawn point through OnRenderNpc below.
        _renderNpcBannerObject = Instantiate(objectToClone, new Vector3(-200, -200, 0), Quaternion.identity);
        
        foreach (MeshRenderer meshRenderer in _renderNpcBannerObject.GetComponentsInChildren<MeshRenderer>())
        {
            // Removes the child renderers named like the lost item, so the copy shows the
            // character without the item it lost.
            if (meshRenderer.name == lostName)
            {
                Destroy(meshRenderer.gameObject);
            }
        }
        
        _renderNpcBannerObject.GetComponent<Rigidbody>().useGravity = false;
        // Both components go at once, so the copy neither runs NPC's movement coroutine nor is
        // steered by the agent.
        DestroyImmediate(_renderNpcBannerObject.GetComponent<NPC>());
        DestroyImmediate(_renderNpcBannerObject.GetComponent<UnityEngine.AI.NavMeshAgent>());
        // The layer is set on the whole hierarchy, so every child renderer of the copy is on
        // "BannerChar".
        SetLayerRecursively(_renderNpcBannerObject, LayerMask.NameToLayer("BannerChar"));
        
        OnRenderNpc?.Invoke(this, _renderNpcBannerObject.transform.position);
    }

    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }

            if (null == child.gameObject)
            {
                continue;
            }
                
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }


    public void DestroyRendererNpc()
    {
        if (_renderNpcBannerObject != null)
        {
            // Called before each new clone, so at most one banner copy exists at a time.
            DestroyImmediate(_renderNpcBannerObject);
        }
    }

    #endregion

    public void DestroyMe()
    {
        Destroy(gameObject);
        Destroy(this);
    }

    public void NextPhase()
    {
        // In None, NextPhase does nothing, so another caller must move actualTurn out of None
        // first.
        if(actualTurn != TurnPhase.None)
        {
            // End goes to Calc and starts scoring, with no new timer.
            if (actualTurn == TurnPhase.End)
            {
                actualTurn += 1;
                InvokeChangePhase();
                CalcScore();
                return;
            }
            actualTurn += 1;
    
            SetTimer();

            timerBar.SetTextSeconds(Mathf.RoundToInt(_timerLeft));
            InvokeChangePhase();

            // Restarts the countdown for the new phase.
            TimeHasElapsed();
        }
    }
    private void InvokeChangePhase()
    {
        OnChangePhase?.Invoke(this, actualTurn);
        // Every phase change also closes any open character banner.
        UI_BannerCharacter.SCloseBanner();
    }
    
    /// <summary>
    /// The phase time is shortened by the level, and by at most 5. With a base of 30, level 3 gives
    /// 27 and level 8 gives 25.
    /// </summary>
    public void SetTimer()
    {
        if (actualLevel > 5)
        {
            _timerLeft = timerPhases[(int)actualTurn] - 5;
            return;
        }

        _timerLeft = timerPhases[(int)actualTurn] - actualLevel;
    }
    
    private IEnumerator CalculateScoreRoutine()
    {
        // Each selected item adds its points, shows its checkmark and plays its sound, with a 0.5
        // s pause between items.
        foreach (var item in lfChest.GetItemList())
        {
            if (item.IsSelected())
            {
                totalScore += item.OnCalculatePoint();
                item.uiItem.checkmarkImage.gameObject.SetActive(true);
                FMODUnity.RuntimeManager.PlayOneShot(item.uiItem.sound);
                yield return new WaitForSeconds(0.5f);
            }
        }
        
        yield return new WaitForSeconds(0.5f);


        // scoreLevel must hold this level, set by SetScoreLevel earlier; otherwise this lookup
        // throws.
        if (totalScore < scoreLevel[actualLevel])
        {
            
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Announcer/UI_Announcer_Finish");
            Debug.Log("Game Over");
            UI_Hud.SHandleEndGame(false);
        }
        else
        {
            UI_Hud.SHandleEndGame(true);
        }
    }
    
}
