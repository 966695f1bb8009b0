using UnityEngine;

public class CameraControllerBanner : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Start camera banner");
        Singleton<LevelManager>.Instance.OnRenderNpc += InstanceOnOnRenderNpc;
    }

    private void InstanceOnOnRenderNpc(object sender, Vector3 e)
    {
        // Places the banner camera just in front of the clone that was parked off screen.
        transform.position = new Vector3(e.x + .25f, e.y + 3, e.z - 10);
    }
}
