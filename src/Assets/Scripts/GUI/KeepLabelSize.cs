/*
 * Keeps a group of labels at one shared height: the smallest finalFontSize among the active
 * fathers. It recomputes whenever any father reports a change. The heights recorded in Awake are
 * restored on enable and on localization, so sizing starts again from the original height.
 */
using System.Collections.Generic;
using Tellatra;
using UnityEngine;

public class KeepLabelSize : MonoBehaviour
{
    public UILabel[] fathers;
    public UILabel[] children;

    public Dictionary<UILabel, int> heightsOrigin = new Dictionary<UILabel, int>();

    public void Awake()
    {
        foreach (var father in fathers)
        {
            father.onChange += onChange;
            // Add throws on a repeated label, so each father may appear only once in the array.
            heightsOrigin.Add(father,father.height);
        }
    }

    public void OnEnable()
    {
        foreach (var pair in heightsOrigin)
        {
            if (pair.Key)
            pair.Key.height = pair.Value;
        }
    }

	public void onChange()
	{
        // The start value is infinity so the first active father's size always wins. Inactive
        // fathers are skipped and do not pull the size down.
        float size = float.PositiveInfinity;
        foreach (var father in fathers)
	    {
	        if (!father.isActiveAndEnabled)
	        {
	            continue;
	        }
            int labelSize = father.finalFontSize;
            if (labelSize < size)
            {
                size = labelSize;
            }
        }

        // Every father and child gets the same height, inactive fathers included.
        foreach (var father in fathers)
	    {
	        father.height = (int) size;

        }

        foreach (var child in children)
        {
            child.height = (int) size;
        }
    }

    public void OnLocalize()
    {
        OnEnable();
    }
}
