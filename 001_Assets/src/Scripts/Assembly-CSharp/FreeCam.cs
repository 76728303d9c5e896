/*
 * Detachable fly camera. StartUsing records the camera's parent and world pose, plus the enabled
 * state of any other camera controllers on the object, then detaches the camera and disables those
 * controllers. Update steers the camera from the mouse and movement axes using unscaled time.
 * StopUsing restores everything and disables this component. UseFlyCam switches between the two,
 * and the calls must alternate because each start overwrites the saved state.
 */
using UnityEngine;

public class FreeCam : MonoBehaviour {
    /// <summary>
    /// Saved by StartUsing and written back by StopUsing. Each bool holds the enabled flag of the
    /// matching controller below.
    /// </summary>
    Transform _oldparent = null;
    bool _oldML = false;
    bool _oldsfd = false;
    bool _oldmo = false;
    bool _oldcml = false;

    private MouseLook _ml;
    private SmoothFollowDriver _sfd;
    private MouseOrbit _mo;
    private CabinMouseLook _cml;

    private float rotationY = 0f;
    Vector3 _oldpos;
    Quaternion _oldrot;

    public float sensitivityX = 15f;
	public float sensitivityY = 15f;

    public float minimaxY = 80f;

    public float speed = 5f;



    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        // Moves only when no CheatManager exists or when it reports paused, so the fly camera
        // works while game time is stopped.
        if (Singleton<CheatManager>.IsInstanced() && !Singleton<CheatManager>.Instance.IsPaused())
            return;
        float rotationX = transform.localEulerAngles.y + InputManager.GetAxis("Mouse X") * sensitivityX;

        rotationY += InputManager.GetAxis("Mouse Y") * sensitivityY;
        rotationY = Mathf.Clamp(rotationY, -minimaxY, minimaxY);

        transform.localEulerAngles = new Vector3(-rotationY, rotationX, transform.localEulerAngles.z);

        Vector3 forward = transform.forward * InputManager.GetAxis("Vertical");
        Vector3 right = transform.right * InputManager.GetAxis("Horizontal");


        if(forward.sqrMagnitude != 0 || right.sqrMagnitude != 0)
        {
            // Unscaled delta time keeps movement working when timeScale is zero. A full axis moves
            // the camera one unit per second.
            transform.position += forward * Time.unscaledDeltaTime;
            transform.position += right * Time.unscaledDeltaTime;
        }
    }

    public void UseFlyCam(bool enable)
    {
        //使用flycam. enable or not
        if(enable)
        {
            StartUsing();
        }
        else
        {
            StopUsing();
        }

    }

    private void StopUsing()
    {
        transform.parent = _oldparent;
        transform.position = _oldpos;
        transform.rotation = _oldrot;
        //mouse look enabled
        if (_ml)
            _ml.enabled = _oldML;

        if (_sfd)
            _sfd.enabled = _oldsfd;
        if (_mo)
            _mo.enabled = _oldmo;
        if (_cml)
            _cml.enabled = _oldcml;

        enabled = false;
    }

    private void StartUsing()
    {
        _ml = GetComponent<MouseLook>();
        _sfd = GetComponent<SmoothFollowDriver>();
        _mo = GetComponent<MouseOrbit>();
        _cml = GetComponent<CabinMouseLook>();
        _oldparent = transform.parent;
        _oldpos = transform.position;
        _oldrot = transform.rotation;
         // Detaching makes the world pose independent of the former parent. StopUsing reparents
         // the camera and writes the saved world pose back.
         transform.SetParent(null);
        
        //mouse look disable
        if (_ml)
        {
            _oldML = _ml.enabled;
            _ml.enabled = false;
        }

        if (_sfd)
        {
            _oldsfd = _sfd.enabled;
            _sfd.enabled = false;
        }
        if (_mo)
        {
            _oldmo = _mo.enabled;
            _mo.enabled = false;
        }

        if (_cml)
        {
            _oldcml = _cml.enabled;
            _cml.enabled = false;
        }

        enabled = true;
    }
}
