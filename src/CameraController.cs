/*
 * Places the camera behind a waypoint from a shared list, offset 85 units back on z and keeping
 * its own height, and moves it between waypoints behind a screen transition. SetIndex wraps the
 * index and calls SwitchView. SwitchView stops any running fade, shows the effect image and drives
 * cameraEffect.Transition over animDuration. When that finishes, the camera jumps, and a second
 * routine with zero duration hides the image again and flips the direction flag. The S key replays
 * the transition to the current waypoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private bool isFinishedTime;
    public List<Transform> wayPoints;
    private int _index;
    private Vector3 _smoothedPosition;
    [SerializeField] private UI_OldScreen cameraEffect;
    [SerializeField] private float animDuration;

    //Animation
    private Coroutine _fadeRoutine;
    private bool isRight;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // _index is 0 here, so wayPoints needs at least one entry before Awake runs.
        transform.position = new Vector3(wayPoints[_index].position.x, transform.position.y, wayPoints[_index].position.z - 85);
    }

    // Update is called once per frame
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.S))
        {
            SwitchView(new Vector3(wayPoints[_index].position.x, transform.position.y, wayPoints[_index].position.z - 85));
        }
    }

    private void SwitchView(Vector3 updatePosition) {
        // Stops the previous fade first, so two routines never drive the effect at once.
        // _fadeRoutine is passed by ref so the helper can clear or reuse it.
        UtilsClass.EnsureCoroutineStopped(this, ref _fadeRoutine);
        // Alpha runs from 1 to 2 when isRight is set and from 2 to 1 otherwise. At f = 0.5 both
        // directions give 1.5.
        float startAlpha = 1;
        float endAlpha = 2;
        cameraEffect._rawImage.enabled = true;
        cameraEffect._rawImage.raycastTarget = true;

        _fadeRoutine = UtilsClass.CreateAnimationRoutine(
            this,
            animDuration,
            f =>
            {
                float value;
                if (isRight)
                {
                    value = Mathf.Lerp(startAlpha, endAlpha, f);
                }
                else
                {
                    value = Mathf.Lerp(endAlpha, startAlpha, f);
                }
                cameraEffect.Transition(value, isRight);
            },
            () =>
            {
                // The camera moves only after the fade has run its full duration, so the jump
                // happens while the effect covers the screen.
                transform.position = updatePosition;

                if (_index > wayPoints.Count - 1)
                {
                    _index = 0;
                }
                
                _fadeRoutine = UtilsClass.CreateAnimationRoutine(
                    this,
                    0,
                    f => { },
                    () =>
                    {
                        cameraEffect._rawImage.raycastTarget = false;
                        cameraEffect._rawImage.enabled = false;
                        // Flipping isRight after every switch makes the next transition run the
                        // other way.
                        isRight = !isRight;
                    }
                );
            }
        );
        
    }

    public int GetIndex() {
        return _index;
    }
    /// <summary>
    /// Adds modifier and wraps at both ends. With 4 waypoints, index 3 + 1 gives 4, which wraps to
    /// 0, and index 0 - 1 gives -1, which wraps to 3.
    /// </summary>
    public void SetIndex(int modifier) {
        _index += modifier;
        
        if (_index > wayPoints.Count - 1)
        {
            _index = 0;
        }
        else if (_index < 0)
        {
            _index = wayPoints.Count - 1;
        }
        
        SwitchView(new Vector3(wayPoints[_index].position.x, transform.position.y, wayPoints[_index].position.z - 85));
    }
}
