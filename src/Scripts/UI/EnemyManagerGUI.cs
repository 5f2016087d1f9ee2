/*
 * Keeps one NGUI health bar per living enemy in the current stage, and only during Battle or
 * Pause. In any other state, or with no current stage, Update destroys every bar and empties
 * HPBarMap. Otherwise it adds bars for enemies not yet mapped and calls UpdateBars. UpdateBars
 * drops bars whose enemy is gone and then fades and positions the rest over their enemies.
 * HPBarMap maps each bar sprite to its enemy and is the only record of which enemies already have
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManagerGUI : MonoBehaviour 
{
    public UISprite BarPrefab;
    public int Depth;

    public Dictionary<UISprite, Destroyable> HPBarMap = new Dictionary<UISprite, Destroyable>();

    public void Update()
    {
        if (GameManager.State != GameState.Battle && GameManager.State != GameState.Pause)
        {
            if (HPBarMap.Count > 0)
            {
                foreach (UISprite key in HPBarMap.Keys)
                {
                    Destroy(key.gameObject);
                }
                HPBarMap.Clear();
            }
            return;
        }

        Stage stage = GameManager.Instance.CurrentStage;
        if (stage != null)
        {
            foreach (Chapter level in stage.CurrentLevels)
            {
                foreach (Enemy enemy in level.Enemies)
                {
                    // Undead, dead enemies and those with ShowHPBar off get no bar. ContainsValue
                    // scans the whole map, so each enemy gets at most one bar.
                    if (enemy != null && !(enemy is Undead) && enemy.gameObject != null && !enemy.dead && !HPBarMap.ContainsValue(enemy) && enemy.ShowHPBar)
                    {
                        UISprite newBar = Extender.InstantiateChild(this, BarPrefab, transform, false) as UISprite;
                        newBar.depth = Depth;
                        GameObject parent = enemy.gameObject;
                        // When the creature has colliders, a child object named "Bar" is placed on
                        // the enemy at 1.2 times its height. Its scale is the bar prefab's scale
                        // divided by the GUI scaler's x scale.
                        if (enemy.creature.colliders.Length > 0)
                        {
                            Vector3 wordPos = enemy.transform.position;
                            wordPos.y += enemy.creature.GetHeight(false) * 1.2f;

                            GameObject BarParent = new GameObject("Bar");
                            BarParent.transform.parent = enemy.transform;
                            BarParent.transform.localScale = BarPrefab.transform.localScale / GUIManager.Instance.guiScaler.transform.localScale.x;
                            BarParent.transform.localRotation = Quaternion.identity;
                            BarParent.transform.localPosition = Vector3.zero;
                            BarParent.transform.position = wordPos;

                            parent = BarParent;
                        }
                        newBar.hideIfOffScreen = false;
                        // New bars start invisible, and UpdateBars only moves bars whose alpha is
                        // above 0.
                        newBar.alpha = 0;
                        HPBarMap.Add(newBar, enemy);
                    }
                }
            }

            UpdateBars();
        }
        else
        {
            if (HPBarMap.Count > 0)
            {
                foreach (UISprite key in HPBarMap.Keys)
                {
                    Destroy(key.gameObject);
                }
                HPBarMap.Clear();
            }
        }
    }

    public void UpdateBars()
    {
        // Removing from a Dictionary while enumerating it throws an exception. So each removal
        // breaks out and restarts the scan, until a full pass finds nothing to remove.
        bool removed = true;
        while (removed)
        {
            removed = false;
            foreach (KeyValuePair<UISprite, Destroyable> keyValue in HPBarMap)
            {
                Destroyable victim = keyValue.Value;
                if (victim == null || victim.dead || victim.gameObject == null || !(victim as Enemy).ShowHPBar)
                {
                    UISprite delete = keyValue.Key;
                    Destroy(delete.gameObject);
                    HPBarMap.Remove(delete);
                    removed = true;
                    break;
                }
            }
        }

        Destroyable target = Crosshair.TargetEnemy;

        foreach (KeyValuePair<UISprite, Destroyable> keyValue in HPBarMap)
        {
            Enemy enemy = (Enemy)keyValue.Value;
            UISprite bar = keyValue.Key;

            // Bars are shown only while tracking is active and the game is not paused.
            if (GameManager.Tracked() && !GameManager.Instance.IsPaused())
            {
                if (!bar.gameObject.activeSelf)
                {
                    bar.gameObject.SetActive(true);
                }
            }
            else
            {
                if (bar.gameObject.activeSelf)
                {
                    bar.gameObject.SetActive(false);
                }
            }

            // Becoming the crosshair target lifts a hidden bar to 0.01, which starts its fade-in.
            // It keeps updating after the target changes, as long as alpha stays above 0.
            if (target == enemy && bar.alpha <= 0)
                bar.alpha = 0.01f;

            if (bar.alpha > 0)
            {
                // A non-target enemy below y 0 fades out at 2 alpha per second and skips the
                // resize and reposition.
                if (enemy.transform.position.y < 0 && enemy != target)
                {
                    bar.alpha -= (Time.deltaTime / 0.5f);
                    continue;
                }
                // Full width is 300, so a health fraction of 0.25 gives a width of 75.
                bar.width = (int) (300 * Mathf.Clamp01(enemy.HP / enemy.FullHP));
                // Glasses mode projects through the left eye camera and left GUI camera. Otherwise
                // the main camera is used and z is zeroed.
                if (GameManager.isGlasses)
                {
                    bar.transform.localPosition = NGUIMath.WorldToLocalPoint(enemy.transform.position + Vector3.up * enemy.creature.GetHeight(false) * 1.2f, GameManager.Instance.leftCamera, GUIManager.Instance.GUICameraLeft, bar.transform);
                }
                else
                {
                    bar.transform.localPosition = NGUIMath.WorldToLocalPoint(enemy.transform.position + Vector3.up * enemy.creature.GetHeight(false) * 1.2f, GameManager.Instance.mainCamera, GUIManager.Instance.GUICamera, bar.transform).WithZ(0);
                }
                // Shifts the bar left by 150, half its full width.
                bar.transform.localPosition -= new Vector3(150, 0, 0);
                // Fades in at 2 alpha per second until it reaches 0.8.
                if (bar.alpha < 0.8f)
                {
                    bar.alpha += (Time.deltaTime / 0.5f);
                }
            }
        }
    }
}
