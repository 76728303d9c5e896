/*
 * Every StepEveryFrames frames, refreshes reflection probes around the main camera. With a
 * positive MaxProbeRange it waits until each probe has finished rendering, then calls
 * SetCustomRuntime on probes within range. Otherwise it refreshes the closest probe, but only once
 * TimeBeetwenProbeUpdate seconds have passed since its LastTimeUpdate.
 */
using UnityEngine;

public class ReflectionProbeManager : Singleton<ReflectionProbeManager>
{

    int frames;
    public float TimeBeetwenProbeUpdate = 60;
    public BakeReflectionProbes closestprobe;
    public Material BlendMaterial;
    public float MaxProbeRange = 1000;
    public int StepEveryFrames = 5;

    void Update()
    {
        // With StepEveryFrames 5, frames is set to 5 and decremented to 4, then reaches 0 again
        // five frames later. An early return skips the decrement, which adds one frame.
        if (frames <= 0)
        {
            var cam = Camera.main;
            frames = StepEveryFrames;
            if (MaxProbeRange > 0)
            {

                foreach (var pr in BakeReflectionProbes.AllReflectionProbes)
                {
                    if (!pr.IsFinishedRendering())
                    {
                        //wait for render;
                        return;
                    }
                }

                foreach (var pr in BakeReflectionProbes.AllReflectionProbes)
                {
                    var d = Vector3.Magnitude(pr.transform.position - cam.transform.position);


                    if (d < MaxProbeRange)
                    {
                        pr.SetCustomRuntime();
                        // A probe still rendering after the call stops the loop, so farther probes
                        // wait for a later step.
                        if (!pr.IsFinishedRendering())
                        {
                            //wait for render;
                            return;
                        }
                    }
                }
            }
            else
            {

                closestprobe = null;

                // This compares squared distances, so probes farther than about 3162 units are
                // never chosen.
                float min = 10000000;

                foreach (var pr in BakeReflectionProbes.AllReflectionProbes)
                {
                    var d = Vector3.SqrMagnitude(pr.transform.position - cam.transform.position);


                    if (d < min)
                    {
                        min = d;
                        closestprobe = pr;
                    }
                }


                if (closestprobe && Time.timeSinceLevelLoad - closestprobe.LastTimeUpdate > TimeBeetwenProbeUpdate)
                {
                    closestprobe.SetCustomRuntime();
                }
            }
        }

        frames--;

    }
}
