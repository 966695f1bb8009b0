// Stand-in for FMOD Studio and its Unity integration: prints what it plays and keeps the buses' mute state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        IMMEDIATE
    }

    public struct EventInstance
    {
        internal string path;
        internal Dictionary<string, float> parameters;

        // A default instance was never created, so like FMOD's invalid handle it does nothing.
        public void start()
        {
            if (path != null)
            {
                Console.WriteLine($"FMOD start {path}" + string.Concat(parameters.Select(p => $" {p.Key}={p.Value}")));
            }
        }

        public void stop(STOP_MODE mode)
        {
            if (path != null)
            {
                Console.WriteLine($"FMOD stop {path}");
            }
        }

        public void release()
        {
            if (path != null)
            {
                Console.WriteLine($"FMOD release {path}");
            }
        }

        public void setParameterByName(string name, float value)
        {
            if (parameters != null)
            {
                parameters[name] = value;
            }
        }

        public void setTimelinePosition(int position)
        {
            if (path != null)
            {
                Console.WriteLine($"FMOD timeline {path} {position} ms");
            }
        }
    }

    public struct Bus
    {
        private static readonly Dictionary<string, bool> Mutes = new Dictionary<string, bool>();
        internal string path;

        /// <summary>
        /// getMute and setMute return nothing here, while FMOD's return a RESULT; a bus never set
        /// reads as unmuted.
        /// </summary>
        public void getMute(out bool mute) => mute = Mutes.GetValueOrDefault(path);

        public void setMute(bool mute) => Mutes[path] = mute;
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    public static class RuntimeManager
    {
        public static void PlayOneShot(string path) => Console.WriteLine($"FMOD one-shot {path}");

        public static EventInstance CreateInstance(string path) =>
            new EventInstance { path = path, parameters = new Dictionary<string, float>() };

        /// <summary>
        /// Any path yields a bus here, whereas FMOD's RuntimeManager throws BusNotFoundException
        /// for an unknown path.
        /// </summary>
        public static Bus GetBus(string path) => new Bus { path = path };
    }
}
