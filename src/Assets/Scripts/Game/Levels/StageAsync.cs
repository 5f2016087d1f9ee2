/*
 * A Stage that loads chapters on demand from groups of resource links, instead of relying only on
 * Levels created up front. Each ChapterAsyncCollection hands out its links in order, and
 * asyncIndex selects the current group. When the queue is empty at start, or the base Levels have
 * run out, startWhenReady loads the next link and pads to a minimum delay. It then runs the
 * overridable hooks and calls StartLevel. The stage ends only when the base levels are done and
 * the last collection is current and exhausted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StageAsync : Stage {

    [Serializable]
    public class ChapterAsyncCollection {
        [SerializeField]
        public List<ResourceLink> asyncLevels;
        [NonSerialized]
        int index = 0;

        public ResourceLink GetNext() {
            if (index >= asyncLevels.Count)
                return null;

            index++;
            return asyncLevels[index - 1];
        }

        /// <summary>
        /// Turns true as soon as the last link has been handed out, even before that chapter has
        /// loaded or played.
        /// </summary>
        public bool IsEmpty() {
            return index >= asyncLevels.Count;
        }

        public bool IsLastInCollection() {
            return IsEmpty();
        }

        public void ForceEnd() {
            index = asyncLevels.Count;
        }

        public void Reset() {
            index = 0;
        }
    }

    [SerializeField]
    public List<ChapterAsyncCollection> asyncLevels;
    public int asyncIndex;

    /// <summary>
    /// Throws if asyncIndex is outside asyncLevels.
    /// </summary>
    public ChapterAsyncCollection CurrentCollection {
        get {
            return asyncLevels[asyncIndex];
        }
    }

    public override void OnStageStart() {
        PortalManager.OpenPortal();
        MusicManager.PlayGame();
        Grader.ReportStartStage(this);

        Extender.DelayAction(this, 0.7f, GUIManager.Instance.ShowGetReady);
        // An empty queue means Levels supplied nothing, so the first chapter is loaded
        // asynchronously, with 3.5 s as the minimum wait.
        if (levelStack.Count == 0) {
            StartCoroutine(startWhenReady(delay: 3.5f));
        }
        else {
            Extender.DelayAction(this, 3.5f, StartLevel);
        }
    }

    public override bool IsEndOfStage() {
        // Example with two collections: the stage ends only with base levels done, asyncIndex 1
        // and the second collection exhausted.
        return base.IsEndOfStage() && asyncIndex == asyncLevels.Count - 1 && CurrentCollection.IsEmpty();
    }

    IEnumerator loadLevelAsync(ResourceLink levelLink) {
        var req = levelLink.AsyncLoad<Chapter>();
        var time = Time.unscaledTime;
        while (!req.isDone) {
            yield return 0;
        }
        // Measured in unscaled time, so the logged loading time is not affected by timeScale.
        DebugEx.Log("Loading time", Time.unscaledTime - time);

        var chapter = req.asset as Chapter;
        var newChapter = GameObject.Instantiate(chapter);
        newChapter.transform.parent = transform;
        newChapter.transform.localPosition = Vector3.zero;
        newChapter.transform.localRotation = Quaternion.identity;
        newChapter.transform.localScale = Vector3.one;
        newChapter.gameObject.SetActive(false);

        AddToLevelStack(newChapter);


    }

    public override void LoadNextLevel() {
        // LevelIndex is not advanced on this path, so base.IsEndOfStage stays true and every later
        // win loads the next chapter asynchronously.
        if (base.IsEndOfStage()) {
            StartCoroutine(startWhenReady());
        }
        else {
            base.LoadNextLevel();
        }
    }

    protected IEnumerator startWhenReady(float delay=0f) {

        // Read before loading, because LoadNextLevelAsync may move asyncIndex to the next
        // collection.
        var isLast = CurrentCollection.IsLastInCollection();
        var prevAsyncIndex = asyncIndex;

        var time = Time.unscaledTime;

        if (isLast)
            yield return StartCoroutine(OnCollectionEnd());

        yield return StartCoroutine(LoadNextLevelAsync());
        var totalLoadingTime = Time.unscaledTime - time;
        // Only the remainder of the delay is waited. Example: a delay of 3.5 with 1.2 s of loading
        // waits 2.3 s. The default delay of 0 adds no padding.
        yield return new WaitForSeconds(delay - totalLoadingTime);

        if (isLast)
            yield return StartCoroutine(OnNextCollection());

        yield return StartCoroutine(OnNextChapter());
        StartLevel();
    }

    public virtual IEnumerator LoadNextLevelAsync() {
        ResourceLink levelLink = null;
        while (levelLink == null) {  
            var collection = asyncLevels[asyncIndex];
            levelLink = collection.GetNext();
            // When the current collection is exhausted, it first waits until CurrentLevel becomes
            // null and unused assets are unloaded. Only then does it move on to the next
            // collection and retry.
            if (levelLink == null) {
                while (CurrentLevel) {
                    yield return 0;
                }

                var cleanup = Resources.UnloadUnusedAssets();
                while (!cleanup.isDone) {
                    yield return 0;
                }

                asyncIndex++;
            }
        }

        yield return StartCoroutine(loadLevelAsync(levelLink));
    }

    protected virtual IEnumerator OnNextCollection() {
        yield break;
    }

    protected virtual IEnumerator OnCollectionEnd() {
        yield break;
    }

    protected virtual IEnumerator OnNextChapter() {
        yield break;
    }

}
