/*
 * Turns and moves the camera rig from the device's gyroscope and gravity. LateUpdate runs only in
 * VR mode, while a stage exists and the game is not paused. With glasses it only orbits the rig;
 * otherwise it applies the gyro rotation rate, recenters yaw toward the origin, and, when the
 * device is not lying flat, corrects pitch and roll toward gravity-derived angles and orbits.
 * Orbit speed comes from the device's roll through an AnimationCurve, and a looping move sound
 * fades with that speed. The rotateToCenter flag is shared between Recenter and the auto-recenter
 * methods.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public partial class GyroController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it holds the most recently awakened controller.
    /// </summary>
    public static GyroController instance;

    public float GyroXSpeed = 1;
    public float MoveSpeed = 2;
    /// <summary>
    /// Each curve maps an absolute roll angle (0 to 90) to a speed factor. GetVelocity uses the VR
    /// curve with glasses, else the tablet curve on tablets, else this one.
    /// </summary>
    public AnimationCurve anglesToVelocity;
    public AnimationCurve anglesToVelocityTablet;
    public AnimationCurve anglesToVelocityVR;
    public Transform player;

    private float rotationTime = 0;
    /// <summary>
    /// Set by Recenter or by the auto-recenter checks. Cleared once the yaw offset is under 7°, or
    /// in AutoRecenterX when the device turns faster than 0.3.
    /// </summary>
    private bool rotateToCenter = false;
    private AudioSource moveSound;

    private VRPlatform _platform;
    /// <summary>
    /// Looked up lazily and cached only once found. With no stage or outside VR mode it returns
    /// null and caches nothing.
    /// </summary>
    private VRPlatform platform {
        get{
            if(_platform) return _platform;

            if(Stage.Current && GameManager.isVR) {
                _platform = Stage.Current.gameObject.GetComponentInChildren<VRPlatform>();
                return _platform;
            }else{
                return null;
            }
        }
    }

    /// <summary>
    /// In the editor the file is relative to the working directory; on devices it goes under
    /// persistentDataPath.
    /// </summary>
    public static string filePath {
        get{
            if(Application.isEditor) {
                return "./acc.csv";
            }

            return Path.Combine(Application.persistentDataPath, "acc.csv");
        }
    }

    private bool gyroEnabled = true;

    public void Awake() {
        instance = this;
        moveSound = GetComponent<AudioSource>();
        // Starts silent; MoveAround fades it in and out.
        moveSound.volume = 0;
    }

    public void OnDestroy() {
        instance = null;
    }

    public void Recenter(){
        rotateToCenter = true;
    }

    protected void Start()
    {
		
        AttachGyro();
        // On tablets the field of view is widened by 20% and gyro yaw is slowed to 80%.
        if (GUIManager.IsTablet())
        {
            GameManager.Instance.mainCamera.fieldOfView *= 1.20f;
            GyroXSpeed *= 0.8f;


        }

        // Captured after the tablet adjustments; Reset restores these.
        defaultRotation = transform.rotation;
        defaultPosition = transform.position;
    }

    /// <summary>
    /// Baseline 27°, widened to fit the living enemy farthest from the look direction plus a 5°
    /// margin. For example, an enemy 40° off gives 45.
    /// </summary>
    public float FindMaxAngle() {
        float maxAngle = 27;

        if(Chapter.Current != null && Chapter.Current.Enemies.Count > 0) {
            List<Enemy> enemies = Chapter.Current.Enemies;
            Vector3 dir = (lookAtPos - player.position).normalized;
            for (int i = 0; i < enemies.Count; i++) {
                if(enemies[i] && !enemies[i].dead) {
                    float dirAngle = Vector3.Angle((enemies[i].transform.position - player.position), dir) + 5;
                    if(dirAngle > maxAngle) {
                        maxAngle = dirAngle;
                    } 
                }
            }
        }

        return maxAngle;
    }

    /// <summary>
    /// Horizontal version with a 30° baseline and a 10° reduction. An enemy 50° off gives 40; one
    /// 35° off gives 25, so 30 is kept.
    /// </summary>
    public float FindMaxAngleXAxis() {
        float maxAngle = 30;

        if(Chapter.Current != null && Chapter.Current.Enemies.Count > 0) {
            List<Enemy> enemies = Chapter.Current.Enemies;
            Vector3 dir = (lookAtPos - player.position).ZeroY();
            for (int i = 0; i < enemies.Count; i++) {
                if(enemies[i] && !enemies[i].dead) {
                    float dirAngle = Vector3.Angle((enemies[i].transform.position - player.position).ZeroY(), dir) - 10;
                    if(dirAngle > maxAngle) {
                        maxAngle = dirAngle;
                    } 
                }
            }
        }

        return maxAngle;
    }

    protected void LateUpdate()
    {
        if(!gyroEnabled) {
            return;
        }

        // In the editor the update carries on even without an enabled gyroscope.
        if(!Input.gyro.enabled && !Application.isEditor)
        {
            return;
        }

        if (GameManager.isVR == false || Stage.Current == null || GameManager.Instance.IsPaused()) {
            moveSound.volume = 0;
            return;
        }

        if (GameManager.isGlasses) {
            MoveAround();
        }else{
            
            // The rate is applied once per frame as Euler degrees. X and y are negated and yaw is
            // scaled by GyroXSpeed; z is used as read.
            Vector3 deltaRotation = Input.gyro.rotationRateUnbiased;

            deltaRotation.x = -deltaRotation.x;
            deltaRotation.y = -deltaRotation.y * GyroXSpeed;
            transform.rotation *= Quaternion.Euler(deltaRotation);


            AutoRecenterX();

            // DownAngles is 0 when the device lies flat face up, so these steps run only once it
            // is tilted more than 10° from that.
            if(DownAngles() > 10) {
                FixXAxis();
                MoveAround();
                FixZAxis();            
            }
        }
        
    }

    public float DownAngles() {
        Vector3 z = Input.gyro.gravity.normalized;
        return Vector3.Angle(Vector3.back, z);
    }

    /// <summary>
    /// X is the signed yaw offset from facing the origin. Because &amp;&amp; binds tighter than ||,
    /// recentering starts when the offset is over 15° while rolled over 20°, or when it exceeds the
    /// enemy-based limit.
    /// </summary>
    public void AutoRecenterX() {
        float zAngle = GetZAngles();
        float x = GetXAnaglesFromCenter(true);

        float maxAngle = FindMaxAngleXAxis();

        if(Mathf.Abs(x) > 15 && Mathf.Abs(zAngle) > 20 || Mathf.Abs(x) > maxAngle) {
            rotateToCenter = true;
        }

        if(rotateToCenter && Mathf.Abs(x) < 7) {
            rotateToCenter = false;
        }

        if(rotateToCenter ) {
            if(Input.gyro.rotationRateUnbiased.magnitude > 0.3f) {
                rotateToCenter = false;
            }
        }

        if(rotateToCenter) {
            // The turn rate is proportional to the offset, so it eases in. At x = 20 the rig turns
            // at -60°/s about world up, and slows as x shrinks.
            transform.Rotate(0,Time.deltaTime * x * -3, 0, Space.World);
        }
    }

    /// <summary>
    /// Uses the unsigned angle to lookAtPos and turns the whole rotation toward it at up to 40°/s,
    /// rather than yaw only.
    /// </summary>
    public void AutoRecenterXY() {
        float zAngle = GetZAngles();
        float x = Vector3.Angle(transform.forward, lookAtPos - transform.position);

        float maxAngle = FindMaxAngle();

        if(Mathf.Abs(x) > 15 && Mathf.Abs(zAngle) > 10 || Mathf.Abs(x) > maxAngle) {
            rotateToCenter = true;
        }

        if(rotateToCenter && Mathf.Abs(x) < 7) {
            rotateToCenter = false;
        }

        if(rotateToCenter ) {
            transform.rotation =  Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(lookAtPos - transform.position), 40f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Measures the angle between the player's horizontal forward and the horizontal direction to
    /// the world origin. It returns 0 when forward is nearly vertical. With includeNegative, the
    /// result is positive when forward lies to the right of that direction as seen from above.
    /// </summary>
    public float GetXAnaglesFromCenter(bool includeNegative = false) {
        Vector3 playerForward = player.forward.ZeroY();

        if(playerForward.sqrMagnitude < 0.01f) return 0;

        Vector3 dir =  (-player.position).ZeroY().normalized;
        
        float angle = Vector3.Angle(playerForward, dir);

        if(includeNegative) {
            if(Vector3.Cross(dir, playerForward).y > 0) {
                return angle;
            }else{
                return -angle;
            }
        }

        return angle;
    }

    /// <summary>
    /// Roll correction: both roll angles are clamped to ±50 and their error to ±30. The error is
    /// then applied at 5× per second; an error of -20 rotates -100°/s about local Z.
    /// </summary>
    public void FixZAxis() {
        float zAngle = Mathf.Clamp(GetZAngles(), -50, 50);
        float zAngleGame = Mathf.Clamp(GetZAnglesGame(), -50, 50);
        
        float angleError = zAngleGame - zAngle;
        angleError = Mathf.Clamp(angleError, -30, 30);

        transform.Rotate(0,0,Time.deltaTime * angleError * 5, Space.Self);
    }

    /// <summary>
    /// Orbits the rig about the vertical axis through the world origin at its current height. The
    /// sound changes by 0.2 per second, so it reaches its 0.1 maximum in half a second.
    /// </summary>
    public void MoveAround() {
        if(!Stage.Current || !Stage.Current.Started) {
            return;
        }
        float velocity = GetVelocity();

        float maxVolume = 0.1f;

        if(Mathf.Abs(velocity) > 0) {
            moveSound.volume += Time.deltaTime * maxVolume * 2;
        }else{
            moveSound.volume -= Time.deltaTime * maxVolume * 2;
        }

        moveSound.volume = Mathf.Clamp(moveSound.volume, 0, maxVolume);
        if(GameManager.Instance.IsPaused()) {
            moveSound.volume = 0;
        }

        transform.RotateAround (new Vector3(0, transform.position.y, 0), Vector3.up, velocity * Time.deltaTime);
    }

    /// <summary>
    /// Glasses ignore roll. A Forward axis beyond ±0.5 overrides roll with ±20. The magnitude goes
    /// through the chosen curve, is clamped to 0–40, has its sign restored and is scaled by
    /// -MoveSpeed. For example, roll -20 with a curve value of 10 gives -10, and with MoveSpeed 2
    /// the result is 20°/s.
    /// </summary>
    public float GetVelocity() {
        float zAngle = GetZAngles();

        if(GameManager.isGlasses) {
            zAngle = 0;
        }


        if(Input.GetAxis("Forward") > 0.5f) {
            zAngle = 20;
        }

        if(Input.GetAxis("Forward") < -0.5f) {
            zAngle = -20;
        }

        zAngle = Mathf.Clamp(zAngle, -90, 90);

        float sign = 1;

        if(zAngle < 0) {
            sign = -1;
        }
        AnimationCurve curve = anglesToVelocity;
        if (GUIManager.IsTablet()) curve = anglesToVelocityTablet;
        if (GameManager.isGlasses) curve = anglesToVelocityVR;

        zAngle = sign * Mathf.Clamp(curve.Evaluate(Mathf.Abs(zAngle)), 0, 40);

        return -MoveSpeed * zAngle;
    }
    /// <summary>
    /// Pitch correction: the error is clamped to ±30 and applied at -5× per second about local X.
    /// </summary>
    public void FixXAxis(){
        float xAngle = GetXAngles();

        float angleError = GetXAnglesGame() - xAngle;
        angleError = Mathf.Clamp(angleError, -30, 30);

        transform.Rotate(Time.deltaTime * angleError * -5, 0,0, Space.Self);
    }

    /// <summary>
    /// Applies the whole pitch error in one step, with device pitch floored at -85.
    /// </summary>
    public void FixXAxisConst(){
        float xAngle = Mathf.Max(-85, GetXAngles());

        float angleError = GetXAnglesGame() - xAngle;

        transform.Rotate(-angleError, 0,0, Space.Self);
    }

    public float SavitzkyGolayFilter(float[] arr) {
        // Weights the middle of five samples by (-3, 12, 17, 12, -3)/35; arr needs at least five
        // elements.
        return 1f / 35 * (
            (-3)*arr[0] + 12*arr[1] + 17*arr[2]+ 12*arr[3] + (-3)*arr[4]
            );
    }

    public float SavitzkyGolayFilter1Derivative(float[] arr, float deltaTime) {
        // Combines samples 0, 1, 3 and 4 with weights 1, -8, 8, -1 over 12, then multiplies by
        // deltaTime.
        return 1f / 12 * deltaTime  * (
            arr[0] - 8*arr[1] + 8 *arr[3] + (-1)*arr[4]
            );
    }

    //Only delta outside min and max
    public float FilterDelta(float val, float min, float max) {
        // Keeps only the part of |val| above min, capped at max - min. For example, val -7, min 2,
        // max 5 gives -3, and val 1 gives 0.
        float abs = Mathf.Abs(val);
        if(abs < min) {
            return 0;
        }

        abs = Mathf.Min(abs, max) - min;

        if(val < 0) {
            abs = - abs;
        }

        return abs;
    }

    //Only values between min and max
    public float Filter(float val, float min, float max) {
        // Zeroes values under min and caps the magnitude at max, keeping the sign. With min 2 and
        // max 5, 7 gives 5 and -3 gives -3.
        float abs = Mathf.Abs(val);
        if(abs < min) {
            return 0;
        }

        abs = Mathf.Min(abs, max);

        if(val < 0) {
            abs = - abs;
        }

        return abs;
    }

    /// <summary>
    /// Device roll from gravity, signed by gravity's x and clamped to ±90. It returns 0 when
    /// gravity lies on z or the device is within 35° of flat face up.
    /// </summary>
    public float GetZAngles() {
        Vector3 z = Input.gyro.gravity.normalized;

        if(Mathf.Abs(z.x) < 0.01f && Mathf.Abs(z.y) < 0.01f) {
            return 0;
        }

        if(Mathf.Abs(z.z) >= 1) {
            return 0;
        }

        if(DownAngles() < 35) {
            return 0;
        }

        float angle = Vector3.Angle(Vector3.down, (Extender.WithZ(z, 0))) * (z.x > 0 ? 1 : -1);

        return Mathf.Clamp(angle, -90, 90);
    }

    /// <summary>
    /// Roll from the attitude: compares the attitude's right vector with its forward turned 90°
    /// about gravity. The sign depends on which of the two is higher.
    /// </summary>
    public float GetZAngles2() {
        Quaternion rot = Gyro();

        Vector3 z1 = rot * Vector3.right;
        Vector3 z2 = Quaternion.AngleAxis(90, Input.gyro.gravity.normalized) * rot * Vector3.forward;

        return Vector3.Angle(z1, z2) * (z1.y > z2.y ? -1 : 1);
    }

    /// <summary>
    /// Same as GetZAngles, but without the 35° flat cutoff or the clamp.
    /// </summary>
    public float GetZAnglesGavity() {
        Vector3 z = Input.gyro.gravity.normalized;

        if(Mathf.Abs(z.x) < 0.01f && Mathf.Abs(z.y) < 0.01f) {
            return 0;
        }

        if(Mathf.Abs(z.z) >= 1) {
            return 0;
        }

        float angle = Vector3.Angle(Vector3.down, (Extender.WithZ(z, 0))) * (z.x > 0 ? 1 : -1);

        return angle;
    }

    /// <summary>
    /// Rig roll: the elevation of its right vector, negative when right points up.
    /// </summary>
    public float GetZAnglesGame() {
        Vector3 forward = transform.right;
        Vector3 z = forward.ZeroY();

        float angle = Vector3.Angle(forward, z) * (forward.y > 0 ? -1 : 1);

        return Mathf.Clamp(angle, -90, 90);
    }


    /// <summary>
    /// Rig pitch: the elevation of forward, negative when looking up and not clamped.
    /// </summary>
    public float GetXAnglesGame() {
        Vector3 forward = transform.forward;
        Vector3 z = forward.ZeroY();

        float angle = Vector3.Angle(forward, z) *( forward.y > 0 ? - 1 : 1);

        return angle;
    }

    /// <summary>
    /// Device pitch from gravity in the y-z plane against down, signed by z, clamped to ±90 and
    /// negated.
    /// </summary>
    public float GetXAngles() {
        Vector3 z = Extender.WithX(Input.gyro.gravity, 0).normalized;

        Vector3 up = Vector3.down;

        float angle = Vector3.Angle(z, up) * (z.z > 0 ? 1 : -1);

        return -Mathf.Clamp(angle, -90, 90);
    }

    /// <summary>
    /// Draws the converted attitude axes and gravity as scene-view debug lines each frame.
    /// </summary>
    public void Update() {
        Debug.DrawLine(transform.position, transform.position + Gyro() * Vector3.forward, Color.blue);
        Debug.DrawLine(transform.position, transform.position + Quaternion.AngleAxis(90, Input.gyro.gravity.normalized) * Gyro() * Vector3.forward, Color.magenta);

        Debug.DrawLine(transform.position, transform.position + Gyro() * Vector3.right, Color.red);
        Debug.DrawLine(transform.position, transform.position + (Gyro() * Vector3.up), Color.green);
        Debug.DrawLine(transform.position, transform.position + Input.gyro.gravity.normalized);
    }

    protected void OnGUI()
    {
    }

    public Quaternion Gyro()
    {
        Quaternion q = Input.gyro.attitude;
        // Negating z and w is the common conversion of the right-handed device attitude into
        // Unity's left-handed frame; ConvertRotation does the same.
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

    public void Reset()
    {
        // Basic and VR modes use fixed positions; other modes keep the position captured in Start.
        // The tablet scaling is applied on top of either.
        if(GameModeManager.Mode == GameModeManager.GameMode.Basic) {
            defaultPosition = new Vector3(0f, 2.68f, -6.11f);
        }else if (GameModeManager.Mode == GameModeManager.GameMode.VR) {
            defaultPosition = new Vector3(0f, 1.97f, -6.34f);
        }

        transform.position = defaultPosition;
        transform.rotation = defaultRotation;
        if(GUIManager.IsTablet()) {
            transform.localPosition *= 1.1f;
        }

        GameManager.Instance.arCamera.transform.localPosition = Vector3.zero;
        GameManager.Instance.arCamera.transform.localRotation = Quaternion.identity;
        
    }

    private void AttachGyro()
    {
        if (!GameManager.IsGyroSupported())
        {
            return;
        }
        Input.gyro.enabled = true;
        gyroEnabled = true;
        // Requests gyro samples every 1/75 s.
        Input.gyro.updateInterval = 0.013333334f;
    }

    private void DetachGyro()
    {
        gyroEnabled = false;
    }

    private static Quaternion ConvertRotation(Quaternion q)
    {
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }
}
