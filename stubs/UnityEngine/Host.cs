// Stand-in for the Unity engine, which is not to be had here: the host's frame loop, simulated time
// and coroutines. A frame is a fixed simulated step; no run waits real seconds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameSeconds = 0.1f;

        private static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
        private static readonly List<Routine> _routines = new List<Routine>();

        internal static int frameCount;

        /// <summary>
        /// Runs that many frames: Start once for each new script, then Update for each, then the
        /// coroutines whose wait is over, then LateUpdate for each.
        /// </summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                frameCount++;
                foreach (MonoBehaviour script in _scripts.ToArray())
                {
                    if (!script.started)
                    {
                        script.started = true;
                        script.SendMessage("Start");
                    }
                }
                foreach (MonoBehaviour script in _scripts.ToArray())
                {
                    script.SendMessage("Update");
                }
                foreach (Routine routine in _routines.ToArray())
                {
                    if (frameCount >= routine.resumeFrame)
                    {
                        Step(routine);
                    }
                }
                foreach (MonoBehaviour script in _scripts.ToArray())
                {
                    script.SendMessage("LateUpdate");
                }
            }
        }

        /// <summary>
        /// Runs the action once that many simulated seconds are over, on a later frame and never inside
        /// this call: the way a native plug-in's callbacks reach the scripts.
        /// </summary>
        public static void Later(float seconds, Action action)
        {
            StartRoutine(Wait(seconds, action));
        }

        internal static void Add(MonoBehaviour script)
        {
            _scripts.Add(script);
        }

        internal static void Remove(MonoBehaviour script)
        {
            _scripts.Remove(script);
        }

        internal static void StartRoutine(IEnumerator steps)
        {
            Routine routine = new Routine { steps = steps };
            _routines.Add(routine);
            Step(routine);
        }

        private static void Step(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                _routines.Remove(routine);
                return;
            }
            // A null yield waits for the next frame; a WaitForSeconds for the first frame at which its
            // time is over, counted in whole frames so that no rounding moves it.
            WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
            int frames = wait != null ? (int)Math.Ceiling(wait.seconds / FrameSeconds - 0.001) : 1;
            routine.resumeFrame = frameCount + Math.Max(1, frames);
        }

        private static IEnumerator Wait(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        private sealed class Routine
        {
            public IEnumerator steps;
            public int resumeFrame;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Simulated seconds since the host's loop began.
        /// </summary>
        public static float time
        {
            get { return Host.frameCount * Host.FrameSeconds; }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
