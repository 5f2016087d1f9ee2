/*
 * Maps a camera image onto this object's material through four corner transforms. OnEnable picks
 * the image: either one snapshot of the main camera in a screen-sized texture, or the Vuforia
 * video background cropped to the screen by offset and scale. Each LateUpdate projects the corners
 * to 0..1 screen space and solves the eight-coefficient projective map from the unit UV square to
 * them. It then passes the result to the shader as _matA and _matB. FindMatrix2, LUDecompose and
 * Solve do the same solve on float arrays.
 */
using UnityEngine;
using Vuforia;

public partial class UltraTransformation : MonoBehaviour {
    public Camera captureCamera; //The camera that will be used to capture the image
    public static RenderTexture camTexture; //The render texture that the camera will render to
    public Transform offsetPoint;
    public Transform[] Points = null;
    public bool ar = true;
    public int materialIndex = 0;
    Renderer renderer;

    /// <summary>
    /// Points[0] to Points[3] pair with these UV corners in this order, so the corner transforms
    /// must be assigned to match.
    /// </summary>
    public UltraTransformation() {
        pts = new Vector3[4];
        uvs = new Vector3[]{ new Vector3(0,0), new Vector3(0,1), new Vector3(1,1), new Vector3(1,0) };
    }

    public void OnEnable() {
        // In VR the component disables itself, so LateUpdate never runs.
        if (GameManager.isVR) {
            enabled = false;
            return;
        }
        renderer = GetComponent<Renderer>();
        captureCamera = GameManager.Instance.mainCamera;

        if (!ar) {
            GetComponent<Renderer>().enabled = false;
            // Without AR the camera renders once into this texture and is then pointed back at the
            // screen, so the material shows a still image taken at enable time, with this object
            // hidden while it is taken.
            camTexture = new RenderTexture(Screen.width, Screen.height, 32);
            camTexture.wrapMode = TextureWrapMode.Repeat;
            captureCamera.targetTexture = camTexture;

            RenderTexture.active = camTexture;
            captureCamera.Render();
            RenderTexture.active = null;
            captureCamera.targetTexture = null;
            renderer.materials[materialIndex].SetTexture("_CamTex", camTexture);
            renderer.enabled = true;
        } else {
            // We need to use offset and scale to cut out the corrent part of the camera image:
            Vuforia.VuforiaRenderer.VideoTextureInfo vuforiaVideoInfo = VuforiaRenderer.Instance.GetVideoTextureInfo();
            VuforiaRenderer.VideoBGCfgData bgConfig = VuforiaRenderer.Instance.GetVideoBackgroundConfig();

            // Compute texture scale to show aspect fit the video background in a fullscreen window
            Vector2 texSize = new Vector2((float)vuforiaVideoInfo.imageSize.x / (float)vuforiaVideoInfo.textureSize.x,
                                          (float)vuforiaVideoInfo.imageSize.y / (float)vuforiaVideoInfo.textureSize.y);
            renderer.materials[materialIndex].SetTextureOffset("_CamTex", new Vector2(0, 0));
            renderer.materials[materialIndex].SetTextureScale("_CamTex", texSize);

            // The texture is by default scaled to fit the width of the underlying mesh:
            // Scale it to fit the height of the underlying mesh instead:
            Vector2 screenSize = new Vector2((float)Screen.width / (float)bgConfig.size.x,
                                             (float)Screen.height / (float)bgConfig.size.y);
            // E.g. a 640x480 image in a 1024x512 texture gives texSize (0.625, 0.9375). A
            // 1920x1080 screen on a 1920x1440 background then gives screenSize (1, 0.75), an
            // offset of (0, 0.1171875) that centres the crop, and a final scale of (0.625,
            // 0.703125).
            renderer.materials[materialIndex].SetTextureOffset("_CamTex",
                new Vector2((1 - screenSize.x) * texSize.x / 2, (1 - screenSize.y) * texSize.y / 2));
            texSize.x *= screenSize.x;
            texSize.y *= screenSize.y;
            renderer.materials[materialIndex].SetTextureScale("_CamTex", texSize);
            renderer.materials[materialIndex].SetTexture("_CamTex", VuforiaRenderer.Instance.VideoBackgroundTexture);
        }
    }
    /// <summary>
    /// The unknowns a..h satisfy x = (a·u + b·v + c)/(g·u + h·v + 1) and y = (d·u + e·v + f)/(g·u +
    /// h·v + 1) for each tps (u,v) and ps (x,y). Multiplied out, rows 0-3 hold the x equations and
    /// rows 4-7 the y ones, and the 8x1 result lists a..h in order. Only x and y of each vector are
    /// read, and exactly four points are used.
    /// </summary>
    public Matrix FindMatrix(Vector3[] ps, Vector3[] tps) {
        Matrix matrix = new Matrix(8, 8);
        Matrix B = new Matrix(8, 1);

        B[0, 0] = ps[0].x;
        B[1, 0] = ps[1].x;
        B[2, 0] = ps[2].x;
        B[3, 0] = ps[3].x;
        B[4, 0] = ps[0].y;
        B[5, 0] = ps[1].y;
        B[6, 0] = ps[2].y;
        B[7, 0] = ps[3].y;


        for (int i = 0; i < 4; i++) {
            matrix[i, 0] = tps[i].x;
            matrix[i, 1] = tps[i].y;
            matrix[i, 2] = 1;
            matrix[i, 3] = 0;
            matrix[i, 4] = 0;
            matrix[i, 5] = 0;
            matrix[i, 6] = -tps[i].x * ps[i].x;
            matrix[i, 7] = -tps[i].y * ps[i].x;
        }
        for (int i = 0; i < 4; i++) {
            matrix[i + 4, 0] = 0;
            matrix[i + 4, 1] = 0;
            matrix[i + 4, 2] = 0;
            matrix[i + 4, 3] = tps[i].x;
            matrix[i + 4, 4] = tps[i].y;
            matrix[i + 4, 5] = 1;
            matrix[i + 4, 6] = -tps[i].x * ps[i].y;
            matrix[i + 4, 7] = -tps[i].y * ps[i].y;
        }

        return matrix.SolveWith(B);
    }
    public void LateUpdate() {
        pts[0] = captureCamera.WorldToScreenPoint(Points[0].position);
        pts[1] = captureCamera.WorldToScreenPoint(Points[1].position);
        pts[2] = captureCamera.WorldToScreenPoint(Points[2].position);
        pts[3] = captureCamera.WorldToScreenPoint(Points[3].position);

        // Pixels become 0..1 fractions, e.g. x = 960 on a 1920-wide screen gives 0.5.
        for (int i = 0; i < 4; i++) {
            pts[i].x = (float)(pts[i].x / Screen.width);
            pts[i].y = (float)(pts[i].y / Screen.height);
        }

        // Coefficients a..d go to _matA and e..h to _matB, so the shader must read them in that
        // order.
        Matrix R = FindMatrix(pts, uvs);
        renderer.materials[materialIndex].SetVector("_matA", new Vector4((float)R[0, 0], (float)R[1, 0], (float)R[2, 0], (float)R[3, 0]));
        renderer.materials[materialIndex].SetVector("_matB", new Vector4((float)R[4, 0], (float)R[5, 0], (float)R[6, 0], (float)R[7, 0]));

    }

    private static void TestSolve() {
        float[,] input = new float[8, 8];
        float[] givenOutput = new float[8];
        float[] calcOutput = new float[8];
        float[] vv = new float[8];
        int[] indx = new int[givenOutput.Length];

        LUDecompose(input, indx, vv);
        Solve(givenOutput, calcOutput, indx, input);
    }

    public float[] FindMatrix2(Vector3[] ps, Vector3[] tps) {
        float[,] input = new float[8, 8];
        float[] givenOutput = new float[8];
        float[] calcOutput = new float[8];
        float[] vv = new float[8];
        int[] indx = new int[givenOutput.Length];

        givenOutput[0] = ps[0].x;
        givenOutput[1] = ps[1].x;
        givenOutput[2] = ps[2].x;
        givenOutput[3] = ps[3].x;
        givenOutput[4] = ps[0].y;
        givenOutput[5] = ps[1].y;
        givenOutput[6] = ps[2].y;
        givenOutput[7] = ps[3].y;
        

        for (int i = 0; i < 4; i++) {
            input[i, 0] = tps[i].x;
            input[i, 1] = tps[i].y;
            input[i, 2] = 1;
            input[i, 3] = 0;
            input[i, 4] = 0;
            input[i, 5] = 0;
            input[i, 6] = -tps[i].x * ps[i].x;
            input[i, 7] = -tps[i].y * ps[i].x;
        }
        for (int i = 0; i < 4; i++) {
            input[i + 4, 0] = 0;
            input[i + 4, 1] = 0;
            input[i + 4, 2] = 0;
            input[i + 4, 3] = tps[i].x;
            input[i + 4, 4] = tps[i].y;
            input[i + 4, 5] = 1;
            input[i + 4, 6] = -tps[i].x * ps[i].y;
            input[i + 4, 7] = -tps[i].y * ps[i].y;
        }

        LUDecompose(input, indx, vv);
        Solve(givenOutput, calcOutput, indx, input);

        return calcOutput;

    }
    /// <summary>
    /// Factors lu in place into a unit lower-triangular L (below the diagonal) and U (the rest) for
    /// the rows reordered as indx records. indx[j] is the row swapped into place at step j, and vv
    /// is scratch that needs n entries.
    /// </summary>
    static private void LUDecompose(float[,] lu, int[] indx, float[] vv) {//Crout method with partial pivoting 
        int imax = 0;
        int n = lu.GetLength(0);


        if (lu.GetLength(0) != lu.GetLength(1) || lu.GetLength(0) != indx.Length)
            throw new System.Exception("matrix dimension problem only use square matrices");

        // vv[i] is 1 over the row's largest magnitude; an all-zero row throws before lu is
        // touched.
        for (int i = 0; i < n; i++) {
            float max = 0.0F;
            for (int j = 0; j < n; j++) {
                float temp = Mathf.Abs(lu[i, j]);
                if (temp > max)
                    max = temp;
            }
            if (System.Math.Abs(max) < float.Epsilon)
                throw new System.Exception("singular matrix");
            vv[i] = 1.0F / max;
        }

        // The pivot is the largest scaled entry in column j: rows (2, 100) and (1, 1) score 0.02
        // and 1, so the second row wins despite its smaller entry.
        for (int j = 0; j < n; j++) {
            float sum = 0.0F;
            for (int i = j; i < n; i++) {
                float dum = vv[i] * Mathf.Abs(lu[i, j]);
                if (dum > sum) {
                    sum = dum;
                    imax = i;
                }
            }

            // Whole rows swap, including multipliers already stored, so L matches the final order;
            // vv[j] is not read again, so only vv[imax] is updated.
            if (j != imax) {
                for (int k = 0; k < n; k++) {
                    float dum = lu[imax, k];
                    lu[imax, k] = lu[j, k];
                    lu[j, k] = dum;
                }
                vv[imax] = vv[j];
            }
            indx[j] = imax;
            for (int i = j + 1; i < n; i++) {
                float dum = lu[i, j] /= lu[j, j];
                for (int k = j + 1; k < n; k++)
                    lu[i, k] -= dum * lu[j, k];
            }
        }
    }
    /// <summary>
    /// Applies the swaps from indx while doing forward substitution through the unit-diagonal L,
    /// then back substitution through U. b is copied into x and left unchanged.
    /// </summary>
    static private void Solve(float[] b, float[] x, int[] indx, float[,] lu) {
        if (b.Length != lu.GetLength(0) || x.Length != lu.GetLength(0))
            throw new System.Exception("vector dimension problem");
        int n = lu.GetLength(0);
        int ii = 0, ip;
        float sum = 0.0F;

        for (int i = 0; i < n; i++) {
            x[i] = b[i];
        }
        for (int i = 0; i < n; i++) {
            ip = indx[i];
            sum = x[ip];
            x[ip] = x[i];
            // ii is one past the first nonzero entry of the permuted b, and before it the sums
            // stay zero. E.g. with no swaps, b = (0, 0, 5, ...) sets ii = 3 at i = 2, and later
            // rows subtract from column 2 on.
            if (ii != 0) {
                for (int j = ii - 1; j < i; j++)
                    sum -= lu[i, j] * x[j];
            } else if (System.Math.Abs(sum) > float.Epsilon)
                ii = i + 1;
            x[i] = sum;
        }
        for (int i = n - 1; i >= 0; i--) {
            sum = x[i];
            for (int j = i + 1; j < n; j++) {
                sum -= lu[i, j] * x[j];
            }
            x[i] = sum / lu[i, i];
        }
    }
}
