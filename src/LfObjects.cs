using UnityEngine;

public class LfObjects : MonoBehaviour
{
    // --------------------------------------------------------- PUBLIC FIELDS

    public int pointGained = 10;
    public int pointLosed = -10;

    [HideInInspector]
    public bool hasOwnerSpawned;

    public Sprite sprite;

    //--------------------------------------------------------- PRIVATE FIELDS

    private bool selected = false;
    public UIItem uiItem;

    // ------------- MonoBehaviour

    private void Awake()
    {
    }

    // --------------------------------------------------------- PUBLIC METHODS

    public void AddToChest()
    {
        Singleton<LevelManager>.Instance.lfChest.AddLFObjects(this);
    }
    
    /// <summary>
    /// Choices are ignored during the Awake phase; in every other phase each call toggles the
    /// selection.
    /// </summary>
    public void OnSelect()
    {
        if (Singleton<LevelManager>.Instance.actualTurn != LevelManager.TurnPhase.Awake)
        {
            
            if (!selected)
            {
                selected = true;
                
            }
            else
            {
                selected = false;
                
            }
        }
    }

    /// <summary>
    /// An item whose owner is in the scene was reported lost, so picking it earns pointGained; any
    /// other item costs pointLosed.
    /// </summary>
    public int OnCalculatePoint()
    {
        if (hasOwnerSpawned)
        {
            return pointGained;
        }
        else
        {
            return pointLosed;
        }
    }

    void OnReset()
    {
        Destroy(gameObject);
    }

    public bool IsSelected()
    {
        return selected;
    }
}
