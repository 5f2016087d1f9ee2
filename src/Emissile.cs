/*
 * Grows the shot's scale over about two seconds once it starts, with x and y stretched by the
 * scale rate and z doubled.
 */
using UnityEngine;
using System.Collections;

public class GorenWeapon : Weapon {
    public float _scaleRate = 10;
    void Start() {
        StartCoroutine(ScaleShot());
    }

    IEnumerator ScaleShot() {

        Vector3 oldScale = transform.localScale;
        Vector3 tempScale = transform.localScale;

        float progress = 0f;

        while (progress < 2f) {
            // With _scaleRate 10 and starting scale 1, the target is (10, 20, 2), and progress/2
            // moves the blend from 0 toward 1.
            tempScale = Vector3.Lerp(oldScale, new Vector3(oldScale.x * _scaleRate, oldScale.y * _scaleRate * 2, oldScale.z * 2), progress / 2f);
            transform.localScale = tempScale;
            progress += Time.deltaTime;

            yield return 0;
        }
    }
}
