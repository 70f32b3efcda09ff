using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the lap: the checkpoints register here and report the car passing them. A lap ends at the
/// finish line once every other checkpoint has been passed in index order.
/// </summary>
[Serializable]
public class Track : MonoBehaviour
{
    /// <summary>
    /// The direction the track is run in; false runs the checkpoints in falling index order.
    /// </summary>
    public static bool dir = true;
    public List<Checkpoint> checkpoints = new List<Checkpoint>();
    bool started;
    int passed;

    public void Check(Checkpoint checkpoint)
    {
        var others = checkpoints.FindAll(c => !c.finishLine);
        others.Sort((a, b) => dir ? a.index.CompareTo(b.index) : b.index.CompareTo(a.index));
        if (!checkpoint.finishLine)
        {
            // Only the next checkpoint in order counts, so a repeat or a skip changes nothing.
            if (passed < others.Count && others[passed] == checkpoint) passed++;
            return;
        }
        if (started && passed < others.Count) return;
        started = true;
        passed = 0;
        // The first call starts recording; each later one scores the lap just ended.
        ((Recorder) GameObject.Find("Prisma").GetComponent(typeof(Recorder))).ResetRecording();
    }

    public void Main()
    {
    }
}
