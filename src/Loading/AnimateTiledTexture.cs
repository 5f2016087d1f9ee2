/*
 * Plays a sprite-sheet animation by stepping the main texture's offset through a columns × rows
 * grid on a timer. The step is applied to the shared material, so every renderer using that
 * material animates together.
 */
using UnityEngine;
using System.Collections;

class AnimateTiledTexture : MonoBehaviour 
{
    private int index = 0;
    public int columns = 2;
    public int rows = 2;
    public float framesPerSecond = 10f;
    void Start()
    {
        StartCoroutine(updateTiling());

        Vector2 size = new Vector2(1.0f / columns, 1.0f / rows);
        GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", size);
    }
    private IEnumerator updateTiling()
    {
        while (true)
        {
            index++;
            if (index >= rows * columns)
                index = 0;

            // x is the fractional part of index/columns and y is the row over rows; with 2×2,
            // index 1 gives (0.5, 0), 2 gives (0, 0.5) and 3 gives (0.5, 0.5).
            Vector2 offset = new Vector2((float)index / columns - (index / columns), (float)(index / columns) / rows);

            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);

            yield return new WaitForSeconds(1.0f / framesPerSecond);
        }
    }
}
