/*
 * Turns a tap on Android, or a left click elsewhere, into opening a character banner, but only
 * during the Start phase. The pointer is ray-cast from the main camera up to 200 units. A hit
 * makes LevelManager build a banner copy of the hit object without its lost item and then opens
 * the banner; a miss closes it. The object persists across scene loads.
 */
using UI;
using UnityEngine;

public class PlayerController : Singleton<PlayerController>
{
    void Awake()
    {
        base.Awake();
        
        if (Instance != null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch is read, and only on the frame it begins.
                if (Input.GetTouch(0).phase == TouchPhase.Began
                    && Singleton<LevelManager>.Instance.actualTurn == LevelManager.TurnPhase.Start)
                {
                    var ray = Camera.main.ScreenPointToRay(Input.touches[0].position);
                    
                    if (Physics.Raycast(ray, out RaycastHit hit, 200, -10) && hit.collider != null)
                    {
                        // The hit collider's NPC component is read directly, so every collider the
                        // ray can hit needs one.
                        Singleton<LevelManager>.Instance.RenderNpcBanner(hit.collider.gameObject, hit.collider.GetComponent<NPC>().objectLostName);
                        UI_BannerCharacter.SOpenBanner();
                    }
                    else
                    {
                        UI_BannerCharacter.SCloseBanner();
                    }
                }
            }
        }
        else 
        {
            if (Input.GetMouseButtonDown(0)
                && Singleton<LevelManager>.Instance.actualTurn == LevelManager.TurnPhase.Start)
            {
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 200, -10) && hit.collider != null)
                {
                    Singleton<LevelManager>.Instance.RenderNpcBanner(hit.collider.gameObject, hit.collider.GetComponent<NPC>().objectLostName);
                    UI_BannerCharacter.SOpenBanner();
                }
                else
                {
                    UI_BannerCharacter.SCloseBanner();
                }
            }
        }
    }
    
    public void DestroyMe() {
        Destroy(gameObject);
        Destroy(this);
    }
}
