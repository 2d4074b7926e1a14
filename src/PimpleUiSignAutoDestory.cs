using UnityEngine;


/// <summary>
/// Pimple ui sign auto destory. attached to pimple ui sign manager object
/// and it will auto destory after show sign for "continueTime" seconds
/// </summary>
public class PimpleUiSignAutoDestory : MonoBehaviour {

    float startTime;
    public float continueTime = 1.5f;

    // Use this for initialization
    void Start () {
        startTime = Time.time;
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Elapsed time is counted from Start, so the sign lasts continueTime seconds from its
        // first frame.
        if (Time.time - startTime >= continueTime)
        {
            Destroy(gameObject);
        }

    }
}
