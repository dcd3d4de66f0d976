/*
 * Moves two background columns across the view in step with the main camera's horizontal movement,
 * giving a parallax-like scroll. Awake measures the camera width and starts one looping coroutine
 * per column. Both coroutines share mainCamPreviousX and the speed factor. Mirror pickups flip
 * direction, which sets the end that each pass starts from. Light-speed pickups ramp the speed up
 * or down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColumnSpawner : MonoBehaviour
{
    public GameObject column;
    public GameObject column2;
    public Camera bgCam;
    public float columnTravelTime = 1;

    private float safetyDistance = 5;
    private float speed = 1;
    private float actualCamWidth;
    private float mainCamPreviousX;

    public int direction = 1;

    private void Awake()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // orthographicSize is half the view height, so this gives half the view width: the
        // distance from the centre to each edge.
        actualCamWidth = bgCam.orthographicSize * (screenWidth / screenHeight);
        StartCoroutine(SpawnColumn(column));
        StartCoroutine(SpawnColumn(column2));
    }

    private void Start()
    {
        mainCamPreviousX = Camera.main.transform.position.x;
    }

    private void OnEnable()
    {
        GameStateController.Instance.OnMirrorPickUp += InverseDirection;
        GameStateController.Instance.OnLightSpeedPickUp += SpeedUp;
    }

    void InverseDirection()
    {
        direction = -direction;
    }
    IEnumerator SpawnColumn(GameObject column)
    {
        while (true)
        {
            column.transform.localPosition = new Vector3(actualCamWidth + safetyDistance, column.transform.localPosition.y, column.transform.localPosition.z);
            var defPosition = column.transform.localPosition;
            var tarPosition = new Vector3(-actualCamWidth - safetyDistance, column.transform.localPosition.y, column.transform.localPosition.z);
            yield return new WaitForSeconds(Random.Range(0f, 8f));
            mainCamPreviousX = Camera.main.transform.position.x;
            // Integer division picks the start: direction 1 gives timer 0 (right end), and
            // direction -1 gives columnTravelTime (left end).
            float timer = columnTravelTime * (1-(direction + 1) / 2);
            
            while (timer <= columnTravelTime && timer >= 0)
            {
                
                
                if (Camera.main.GetComponent<CameraFollowTarget>().target != null && Camera.main.GetComponent<CameraFollowTarget>().target.GetComponent<SpriteRenderer>().enabled)
                {
                    // Camera travel, not time, drives progress: moving right raises the timer and
                    // moves the column left. The pass ends once the timer leaves the range 0 to
                    // columnTravelTime.
                    timer += (Camera.main.transform.position.x - mainCamPreviousX) * speed;
                    var lerpPosition = Vector3.Lerp(defPosition, tarPosition, timer / (columnTravelTime));
                    column.transform.localPosition = new Vector3(lerpPosition.x, column.transform.localPosition.y, column.transform.localPosition.z);
                    mainCamPreviousX = Camera.main.transform.position.x;
                }
                yield return null;
            }
            
        }
    }
    public void SpeedUp(bool onoff)
    {
        StartCoroutine(SpeedUpScrolling(onoff));
    }

    /// <summary>
    /// Ramps speed over about one second to six times or one sixth of its current value. For
    /// example, 1 becomes 6, then drops back to 1.
    /// </summary>
    IEnumerator SpeedUpScrolling(bool onoff)
    {
        float defSpeed = speed;
        var tarspeed=0f;

        if (onoff)
        {
            tarspeed=defSpeed*6f;
        }
        else
        {
            tarspeed = defSpeed / 6f;
        }
        

        float timer = 0;

        while (timer <= 1)
        {
            timer += Time.deltaTime;

            speed = Mathf.Lerp(defSpeed, tarspeed, timer);
            yield return null;
        }
    }
}
