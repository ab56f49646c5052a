// Stand-in for the game's classes that CustomCursors patches and uses: each Awake builds only
// the objects that the plug-in looks for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Atomicrops.Core.CameraSystem
{
    public class PixelCursor : MonoBehaviour
    {
        public static PixelCursor I;

        /// <summary>
        /// The child that draws the cursor with its SpriteRenderer.
        /// </summary>
        public Transform CursorTrans;

        private void Awake()
        {
            I = this;
            GameObject cursor = new GameObject("Cursor");
            cursor.AddComponent<SpriteRenderer>();
            cursor.transform.SetParent(transform, false);
            CursorTrans = cursor.transform;
        }
    }
}

public class OptionsMenuVideo : MonoBehaviour
{
    private void Awake()
    {
        GameObject resolution = new GameObject("Resolution");
        resolution.AddComponent<UiEleHorizontalSelect>();
        resolution.transform.SetParent(transform, false);
    }
}

/// <summary>
/// A row whose arrows step through labels; the callback runs when the row loses focus.
/// </summary>
public class UiEleHorizontalSelect : MonoBehaviour
{
    public Action<object, EventArgs> OnDeselectCallback;
    private int idx;

    public List<string> Options { get; private set; } = new List<string>();

    public void SetOptions(List<string> options)
    {
        Options = options;
    }

    public void SetIdx(int idx)
    {
        this.idx = idx;
    }

    public int GetIdx()
    {
        return idx;
    }

    public void Deselect()
    {
        OnDeselectCallback?.Invoke(this, EventArgs.Empty);
    }
}
